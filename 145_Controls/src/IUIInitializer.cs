using Autodesk.Revit.UI;

internal interface IUIInitializer
{
    /// <summary>
    /// Initializes from the application handle.
    /// </summary>
    void Initialize(UIApplication p0);
}
