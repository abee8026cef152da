/// <summary>
/// Runs an action either with no arguments or for a document and surface kind.
/// </summary>
internal interface IActionRunner
{
    void Run();
    void RunWithArgs(Autodesk.Revit.DB.Document document, TopographyEnums.SurfaceKind surfaceKind);
}
