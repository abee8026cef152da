/*
 * Wraps a Revit external event whose handler, when Revit runs it, raises the event held by the
 * IReturnEvent service from the container, so one request is relayed through two external events
 * in turn. Init has to be called before Raise; until then Raise does nothing.
 */
using Autodesk.Revit.UI;
using InsertCivilData.Properties;
using System;

namespace InsertCivilData.Entities.ReturnEventNS
{
    internal class MidEvent : IMidEvent
    {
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
            if (_event != null) _event.Raise();
        }
    }

    internal class MidEventHandler : IExternalEventHandler
    {
        public MidEventHandler()
        {
        }

        public void Execute(UIApplication app)
        {
            IoC.IoCContainer.ResolveMain<IReturnEvent>().GetInstance().Raise();
        }

        public String GetName()
        {
            return Names.txt_Mid_Event_Handler;
        }
    }
}
