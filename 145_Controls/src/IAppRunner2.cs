using Autodesk.Revit.UI;

internal interface IAppRunner2
{
    /// <summary>
    /// One overload takes the application, one takes none.
    /// </summary>
    void RunApp(UIApplication p0);
    void RunApp();
}
