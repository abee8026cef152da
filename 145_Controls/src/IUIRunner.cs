using Autodesk.Revit.UI;

internal interface IUIRunner
{
    /// <summary>
    /// Runs from the application handle.
    /// </summary>
    void RunUI(UIApplication p0);
}
