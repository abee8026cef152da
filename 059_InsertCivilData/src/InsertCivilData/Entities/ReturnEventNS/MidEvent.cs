/*
 * Wraps a Revit external event whose handler, when Revit runs it, raises the ExternalEvent held by
 * the resolved IReturnEvent, so one external event triggers the next.
 */
using Autodesk.Revit.UI;
using InsertCivilData.IoC;

namespace InsertCivilData.Entities.ReturnEventNS
{
    internal class MidEvent : IMidEvent
    {
        /// <summary>
        /// Null until Init, so Raise does nothing before then.
        /// </summary>
        private ExternalEvent _event;

        public MidEvent()
        {
        }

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
        public MidEventHandler()
        {
        }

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
