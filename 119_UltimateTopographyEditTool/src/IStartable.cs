/// <summary>
/// Start either with no arguments or for a specific document.
/// </summary>
internal interface IStartable
{
    void Start();
    void StartFor(Autodesk.Revit.DB.Document document);
}
