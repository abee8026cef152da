/// <summary>
/// Хранилище внешнего события
/// </summary>
internal sealed class ExternalEventProvider
{
    /// <summary>
    /// Внешнее событие
    /// </summary>
    private static Autodesk.Revit.UI.ExternalEvent _externalEvent;

    private ExternalEventProvider()
    {
    }

    /// <summary>
    /// Внешнее событие
    /// </summary>
    public static Autodesk.Revit.UI.ExternalEvent GetExternalEvent()
    {
        // The event is created lazily once and reused; ExternalEvent.Create must run in a valid
        // API context, so the first call has to come from one.
        return _externalEvent
               ?? (_externalEvent = Autodesk.Revit.UI.ExternalEvent.Create(
                   new FloorRegionUpdater()));
    }
}
