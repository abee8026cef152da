/*
 * Wraps a Revit external event. When Revit runs its handler, the handler raises the event held by
 * the resolved IReturnEvent, so the work takes two external-event hops. Raise does nothing until
 * Init has created the event.
 */
using Autodesk.Revit.UI;
using InsertCivilData.Entities.ExternalEventNS;
using InsertCivilData.IoC;

namespace InsertCivilData.Entities.ReturnEventNS
{
    internal class MidEvent : IMidEvent
    {
        private ExternalEvent _event;

        public void Init()
        {
            _event = ExternalEvent.Create(new MidEventHandler());
        }
        public void Raise()
        {
            _event?.Raise();
        }
    }
    internal class MidEventHandler : IExternalEventHandler
    {
        public void Execute(UIApplication app)
        {
            IoCContainer.ResolveMain<IReturnEvent>().GetInstance().Raise();
        }

        public string GetName()
        {
            return nameof(MidEventHandler);
        }
    }
}
