/*
 * Holds a Revit external event that Init creates and GetInstance hands out; when Revit executes
 * it, the handler calls Restart on the resolved IExternalCivilDataView. GetInstance returns null
 * until Init has run.
 */
using Autodesk.Revit.UI;
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS;
using InsertCivilData.IoC;

namespace InsertCivilData.Entities.ReturnEventNS
{
    internal class ReturnEvent : IReturnEvent
    {
        private ExternalEvent _event;
        public void Init()
        {
            _event = ExternalEvent.Create(new ReturnEventHandler());
        }

        public ExternalEvent GetInstance()
        {
            return _event;
        }
    }
    internal class ReturnEventHandler : IExternalEventHandler
    {
        public void Execute(UIApplication app)
        {
            IoCContainer.ResolveMain<IExternalCivilDataView>().Restart();
        }

        public string GetName()
        {
            return nameof(ReturnEventHandler);
        }
    }
}
