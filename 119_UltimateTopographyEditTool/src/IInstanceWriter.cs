/// <summary>
/// Writes instances for sketch loops.
/// </summary>
internal interface IInstanceWriter
{
    void WriteInstances(Autodesk.Revit.DB.Document document, System.Collections.Generic.IList<SketchLoop> loops);
}
