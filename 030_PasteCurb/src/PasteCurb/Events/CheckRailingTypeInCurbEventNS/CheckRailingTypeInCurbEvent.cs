/*
 * Lazily creates one shared ExternalEvent for CheckRailingTypeInCurbHandler, passes it updater
 * data, and raises it only when not pending.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace PasteCurb.Events.CheckRailingTypeInCurbEventNS
{
	public class CheckRailingTypeInCurbEvent
	{
		private static ExternalEvent _event;
		private static CheckRailingTypeInCurbHandler _handler;

		public static void Raise(UpdaterData data)
		{
			if (_event is null)
			{
				SetEvent();
			}
			// Data is replaced even while an earlier raise is still pending.
			_handler?.SetData(data);
			if (_event?.IsPending == false)
			{
				_ = _event?.Raise();
			}
		}

		private static void SetEvent()
		{
			if (_event is not null)
			{
				return;
			}
			_handler = new CheckRailingTypeInCurbHandler();
			_event = ExternalEvent.Create(_handler);
		}
	}
}
