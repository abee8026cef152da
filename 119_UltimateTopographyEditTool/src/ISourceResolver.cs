namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Resolves the source behind a reference.
/// </summary>
internal interface ISourceResolver
{
    ReferenceResolver2 ResolveSource(Autodesk.Revit.DB.Document document, Autodesk.Revit.DB.Reference reference);
}
