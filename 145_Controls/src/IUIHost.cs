using Autodesk.Revit.UI;

internal interface IUIHost
{
    /// <summary>
    /// One overload takes the application.
    /// </summary>
    void Show(UIApplication p0);
    void Show();
}
