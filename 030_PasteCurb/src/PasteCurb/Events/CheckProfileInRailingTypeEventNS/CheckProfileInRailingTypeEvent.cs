using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PasteCurb.Common;

namespace PasteCurb.Events.CheckProfileInRailingTypeEventNS
{
    /// <summary>
    /// Same pattern for CheckProfileInRailingTypeHandler, separate from CheckProfileEvent.
    /// </summary>
    public class CheckProfileInRailingTypeEvent
    {
        private static ExternalEvent _checkProfileEvent;
        private static CheckProfileInRailingTypeHandler _checkProfileEventHandler;

        /// <summary>
        /// Creates the event on first call, gives the handler this data, and raises the event only
        /// when no run is queued.
        /// </summary>
        public static void Raise(UpdaterData data)
        {
            if (_checkProfileEvent == null)
            {
                CreateEvent();          
            }
            _checkProfileEventHandler?.SetData(data);

            if (_checkProfileEvent?.IsPending == false)
            {
                _checkProfileEvent?.Raise();
            }
        }

        /// <summary>
        /// The early return keeps one handler and one event for the whole session, even if this is
        /// called again.
        /// </summary>
        private static void CreateEvent()
        {
            if (_checkProfileEvent != null)
            {
                return;
            }

            _checkProfileEventHandler = new CheckProfileInRailingTypeHandler();
            _checkProfileEvent = ExternalEvent.Create(_checkProfileEventHandler);
        }

    }
}
