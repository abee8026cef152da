namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Writes instances for sketch loops.
/// </summary>
internal interface IInstanceWriter
{
    void WriteInstances(Autodesk.Revit.DB.Document document, System.Collections.Generic.IList<SketchLoop> loops);
}
