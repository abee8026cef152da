// Stand-in for the host (Revit API): an event that runs its handler when the host is idle; the stand-in records each raise.
using System;

namespace Autodesk.Revit.UI
{
    public class ExternalEvent : IDisposable
    {
        private ExternalEvent(IExternalEventHandler handler)
        {
            Handler = handler;
        }

        public static ExternalEvent Create(IExternalEventHandler handler) => new ExternalEvent(handler);

        public void Dispose() { }

        /// <summary>Stand-in only: the handler the event runs.</summary>
        public IExternalEventHandler Handler { get; }

        public bool IsPending => RaiseCount > 0;

        public ExternalEventRequest Raise()
        {
            RaiseCount++;
            return ExternalEventRequest.Accepted;
        }

        /// <summary>Stand-in only: how often the event was raised.</summary>
        public int RaiseCount { get; private set; }
    }
}
