/*
 * Wraps the handler in a Revit ExternalEvent so that work can be requested from outside the API
 * context. Init creates the event only once; Raise does nothing before Init or while an earlier
 * request is still pending, so repeated calls queue at most one run.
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
            if (_exEvent != null)
            {
                return;
            }

            _exEvent = ExternalEvent.Create(_handler as IExternalEventHandler);
        }

        public void Raise()
        {
            if (_exEvent == null)
            {
                return;
            }

            if (_exEvent.IsPending)
            {
                return;
            }

            _exEvent.Raise();
        }
    }
}
