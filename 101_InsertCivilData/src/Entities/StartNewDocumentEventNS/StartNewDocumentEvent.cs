/*
 * Queues a Revit external event that hands topography sets to a handler, and exposes the handler's
 * finish step. Init creates the handler and event and must run before Raise or Finish.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using InsertCivilData.Entities.CurrentStateNS;
using InsertCivilData.Entities.TopoBordersSorterNS;
using InsertCivilData.IoC;

namespace InsertCivilData.Entities.StartNewDocumentEventNS
{
    internal class StartNewDocumentEvent : IStartNewDocumentEvent
    {
        private ExternalEvent _event;
        private StartNewDocumentHandler _handler;

        public StartNewDocumentEvent()
        {
        }

        public void Init()
        {
            _handler = new StartNewDocumentHandler();
            _event = ExternalEvent.Create(_handler);
        }

        public void Raise(
            IList<(TopographySurface Topo, IList<TopoBorder> Borders)> topoSets)
        {
            _handler.SetTopoSets(topoSets);
            _event?.Raise();
            // IsInAssistantMode is set to true right away, before the queued handler has run.
            IoCContainer.ResolveMain<ICurrentState>().IsInAssistantMode = true;
        }

        public void Finish()
        {
            _handler.FinishAction();
        }
    }
}
