/*
 * Keeps one lazily created Revit ExternalEvent and its handler in static fields shared by every
 * caller. RaiseRegionUpdate hands elements to that handler, and does nothing until
 * GetOrCreateExternalEvent has run.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;

internal sealed class ExternalEventRegistry
{
    private static ExternalEvent _externalEvent;
    private static SurfaceFilledRegionHandler _handler;

    private ExternalEventRegistry()
    {
    }

    public static ExternalEvent GetOrCreateExternalEvent()
    {
        ExternalEvent fa;
        if(_externalEvent != null)
        {
            fa = _externalEvent;
        }
        else
        {
            _handler = new SurfaceFilledRegionHandler();
            fa = _externalEvent = ExternalEvent.Create(_handler);
        }
        return fa;

    }

    public static void RaiseRegionUpdate(List<Element> delElem)
    {
        if(_handler == null) return;
        _handler.SetElements(delElem);
    }
}
