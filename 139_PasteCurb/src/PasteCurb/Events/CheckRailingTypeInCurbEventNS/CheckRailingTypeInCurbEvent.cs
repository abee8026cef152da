/*
 * Lazily creates one shared handler and ExternalEvent, hands the latest updater data to the
 * handler, and raises the event only when it is not already pending.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace PasteCurb.Events.CheckRailingTypeInCurbEventNS
{
    public class CheckRailingTypeInCurbEvent
    {
        private static ExternalEvent _externalEvent;
        private static CheckRailingTypeInCurbHandler _handler;

        public static void Raise(UpdaterData data)
        {
            Init();
            _handler?.SetData(data);
            // While a raise is pending, new data just replaces the handler's data, so Execute sees
            // the last set.
            if (_externalEvent?.IsPending == false)
                _externalEvent?.Raise();
        }

        private static void Init()
        {
            if (_externalEvent != null)
                return;

            _handler = new CheckRailingTypeInCurbHandler();
            _externalEvent = ExternalEvent.Create(_handler);
        }
    }
}
