using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal interface IAppStarter
{
    /// <summary>
    /// Runs from the application handle passed in.
    /// </summary>
    void StartApp(UIApplication p0);
}
