using Autodesk.Revit.UI;

internal interface IToolInitializer
{
    /// <summary>
    /// Two overloads: with and without the application.
    /// </summary>
    void InitializeTool(UIApplication p0);
    void InitializeTool();
}
