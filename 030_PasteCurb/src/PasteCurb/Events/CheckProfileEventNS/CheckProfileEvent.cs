/*
 * Routes updater data to a RailingRefreshHandler through a single static ExternalEvent, which is
 * created on first use. Each call hands the data to the handler, then raises the event only when
 * it is not already pending. Several calls before the handler runs therefore queue one run.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PasteCurb.Common;

namespace PasteCurb.Events.CheckProfileEventNS
{
    public class CheckProfileEvent
    {
        private static ExternalEvent _checkProfileEvent;
        private static RailingRefreshHandler _checkProfileEventHandler;

        public static void Raise(UpdaterData data)
        {
            if (_checkProfileEvent == null)
            {
                CreateEvent();          
            }
            // The data is passed even when the event is already pending, so the run already queued
            // gets the most recent call's data.
            _checkProfileEventHandler?.SetData(data);

            if (_checkProfileEvent?.IsPending == false)
            {
                _checkProfileEvent?.Raise();
            }
        }

        private static void CreateEvent()
        {
            if (_checkProfileEvent != null)
            {
                return;
            }

            _checkProfileEventHandler = new RailingRefreshHandler();
            _checkProfileEvent = ExternalEvent.Create(_checkProfileEventHandler);
        }

    }
}
