using Autodesk.Revit.UI;

internal interface IUIStarter
{
    /// <summary>
    /// Starts from the application handle.
    /// </summary>
    void Start(UIApplication p0);
}
