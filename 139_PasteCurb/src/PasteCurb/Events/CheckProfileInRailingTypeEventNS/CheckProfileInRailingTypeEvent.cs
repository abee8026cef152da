/*
 * Builds one shared external event around a CheckProfileInRailingTypeHandler on first use. Each
 * call hands updater data to the handler and raises the event only when none is pending, so a
 * queued run sees the newest data.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace PasteCurb.Events.CheckProfileInRailingTypeEventNS;

public class CheckProfileInRailingTypeEvent
{
    private static ExternalEvent _exEvent;
    private static CheckProfileInRailingTypeHandler _handler;

    public static void Raise(UpdaterData data)
    {
        if (_exEvent is null) SetupEvent();
        _handler?.SetData(data);
        if (_exEvent?.IsPending == false) _exEvent?.Raise();
    }

    private static void SetupEvent()
    {
        if (_exEvent is not null) return;
        _handler = new();
        _exEvent = ExternalEvent.Create(_handler);
    }
}
