// Stand-in for the host (Revit API): an event raised to the host; the stand-in records raises and calls the handler when the host (a test) runs pending events.
using System.Collections.Generic;
namespace Autodesk.Revit.UI
{
    public class ExternalEvent
    {
        private static readonly List<ExternalEvent> _pending = new List<ExternalEvent>();
        private readonly IExternalEventHandler _handler;
        private ExternalEvent(IExternalEventHandler handler)
        {
            _handler = handler;
        }
        public static ExternalEvent Create(IExternalEventHandler handler) => new ExternalEvent(handler);
        public ExternalEventRequest Raise()
        {
            _pending.Add(this);
            return ExternalEventRequest.Accepted;
        }
        /// <summary>Stand-in only: the host's idle loop, calling each raised event's handler once.</summary>
        public static int RunPending(UIApplication app)
        {
            var raised = _pending.ToArray();
            _pending.Clear();
            foreach (var e in raised)
                e._handler.Execute(app);
            return raised.Length;
        }
    }
}
