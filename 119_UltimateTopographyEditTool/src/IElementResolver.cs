namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Resolves element ids in a document according to the given match mode.
/// </summary>
internal interface IElementResolver
{
    BuildResult ResolveElements(ReferenceMatchMode mode, Autodesk.Revit.DB.Document document, System.Collections.Generic.IList<Autodesk.Revit.DB.ElementId> elementIds);
    void Reset();
}
