/*
 * Builds one shared external event around a RailingPasteHandler on first use. Each call passes
 * updater data to the handler but raises the event only if none is pending, so a queued run uses
 * the latest data.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace PasteCurb.Events.CheckProfileEventNS;

public class CheckProfileEvent
{
    private static ExternalEvent _exEvent;
    private static RailingPasteHandler _handler;

    public static void Raise(UpdaterData data)
    {
        if (_exEvent is null) SetupEvent();
        _handler?.SetUpdateData(data);
        if (_exEvent?.IsPending == false) _exEvent?.Raise();
    }

    private static void SetupEvent()
    {
        if (_exEvent is not null) return;
        _handler = new();
        _exEvent = ExternalEvent.Create(_handler);
    }
}
