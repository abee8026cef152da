/*
 * Holds the second external event in the relay. MidEventHandler raises the instance returned by
 * GetInstance, and when Revit runs this handler it restarts the IExternalCivilDataView resolved
 * from the container.
 */
using Autodesk.Revit.UI;
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS;
using InsertCivilData.Properties;
using System;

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
        /// Returns null until Init has run, and MidEventHandler calls Raise on this result without
        /// checking it.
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
            IoC.IoCContainer.ResolveMain<IExternalCivilDataView>().Restart();
        }

        public String GetName()
        {
            return Names.txt_RAC_Return_Event_Handler;
        }
    }
}
