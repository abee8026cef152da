// Stand-in for the host (Revit API): an event that runs its handler later, when the host is idle; Raise queues it.
namespace Autodesk.Revit.UI
{
    public class ExternalEvent
    {
        private ExternalEvent(IExternalEventHandler handler)
        {
            Handler = handler;
        }

        public static ExternalEvent Create(IExternalEventHandler handler) => new ExternalEvent(handler);

        /// <summary>Stand-in only: the handler the event runs.</summary>
        public IExternalEventHandler Handler { get; }

        /// <summary>Stand-in only: true while a raise waits for the host to run the handler.</summary>
        public bool IsPending { get; private set; }

        public ExternalEventRequest Raise()
        {
            if (IsPending)
                return ExternalEventRequest.Pending;
            IsPending = true;
            return ExternalEventRequest.Accepted;
        }

        /// <summary>Stand-in only: what the host does when idle: runs the queued handler once.</summary>
        public void RunPending(UIApplication app)
        {
            if (!IsPending)
                return;
            IsPending = false;
            Handler.Execute(app);
        }
    }
}
