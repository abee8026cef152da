using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Holds the UI application and a request count for the event executor.
/// </summary>
internal sealed class UiApplicationHolder : IEventExecutor
{
    int requestCount;
    UIApplication uiApplication;

    public UiApplicationHolder() : base()
    {
    }
}
