using Autodesk.Revit.UI;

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
