// Stand-in for the host (Revit API): an event that an add-in raises and the host runs later; raised events wait until the host's idle moment.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.UI
{
    public class ExternalEvent : IDisposable
    {
        private static readonly List<ExternalEvent> Raised = new List<ExternalEvent>();
        private readonly IExternalEventHandler _handler;

        private ExternalEvent(IExternalEventHandler handler)
        {
            _handler = handler;
        }

        public static ExternalEvent Create(IExternalEventHandler handler) => new ExternalEvent(handler);

        public void Dispose()
        {
            lock (Raised)
                Raised.Remove(this);
        }

        /// <summary>Stand-in only: the host's idle moment; each raised event's handler runs once, in the order raised.</summary>
        public static void ExecutePending(UIApplication application)
        {
            List<ExternalEvent> raised;
            lock (Raised)
            {
                raised = Raised.ToList();
                Raised.Clear();
            }
            foreach (var externalEvent in raised)
                externalEvent._handler.Execute(application);
        }

        public bool IsPending
        {
            get
            {
                lock (Raised)
                    return Raised.Contains(this);
            }
        }

        public ExternalEventRequest Raise()
        {
            lock (Raised)
            {
                if (Raised.Contains(this))
                    return ExternalEventRequest.Pending;
                Raised.Add(this);
                return ExternalEventRequest.Accepted;
            }
        }
    }
}
