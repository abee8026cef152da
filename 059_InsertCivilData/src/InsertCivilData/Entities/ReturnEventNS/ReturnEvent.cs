/*
 * Holds a Revit external event whose handler calls Restart on the resolved IExternalCivilDataView.
 * MidEventHandler raises it, so the restart runs in a later external event cycle rather than
 * inside the handler that asked for it.
 */
using Autodesk.Revit.UI;
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS;
using InsertCivilData.IoC;

namespace InsertCivilData.Entities.ReturnEventNS
{
    internal class ReturnEvent : IReturnEvent
    {
        private ExternalEvent _event;

        public ReturnEvent()
        {
        }

        public void Init()
        {
            _event = ExternalEvent.Create(new ReturnEventHandler());
        }

        /// <summary>
        /// Returns null before Init.
        /// </summary>
        public ExternalEvent GetInstance()
        {
            return _event;
        }
    }

    internal class ReturnEventHandler : IExternalEventHandler
    {
        public ReturnEventHandler()
        {
        }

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
