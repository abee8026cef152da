/*
 * Wraps the injected handler in a Revit ExternalEvent so that work can be queued into the Revit
 * API context; Init creates the event only once, and Raise does nothing until Init has run or
 * while a previous request is still pending.
 */
using Autodesk.Revit.UI;

namespace PasteCurb.Entities.CurbCreationWindowNS.CurbCreationWindowEventNS
{
    public class CurbCreationWindowEvent : ICurbCreationWindowEvent
    {
        private readonly ICurbCreationWindowHandler _handler;

        private ExternalEvent _exEvent;

        public CurbCreationWindowEvent(ICurbCreationWindowHandler handler)
        {
            _handler = handler;
        }

        public void Init()
        {
            if (_exEvent != null) return;

            // The handler is passed through an as-cast, so it must also implement
            // IExternalEventHandler.
            _exEvent = ExternalEvent.Create(_handler as IExternalEventHandler);
        }

        public void Raise()
        {
            if (_exEvent == null) return;
            if (_exEvent.IsPending) return;

            _exEvent.Raise();
        }
    }
}
