/*
 * Wraps a TopoSplitByShortcutManager in an external event, so split work runs when Revit calls the
 * handler. Init must run before Raise or ProceedNext, because both use the handler and event it
 * creates. Raise starts a run over the given sets, and ProceedNext asks the handler to hand on the
 * next one.
 */
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Architecture;
using InsertCivilData.Common;
using InsertCivilData.Entities.TopoBordersSorterNS;

namespace InsertCivilData.Entities.TopoSplitByShortcutManagerNS
{
    internal class TopoSplitByShortcutEvent : ITopoSplitByShortcutEvent

    {
        private TopoSplitByShortcutManager _handler;
        private ExternalEvent _event;
        public TopoSplitByShortcutEvent()
        {
            
        }
        public void Init()
        {
             _handler = new();
            _event = ExternalEvent.Create(_handler);
        }
        public void Raise(IList<(TopographySurface topo, IList<TopoBorder> borders)> topoSets)
        {
            // The sets and mode are stored before raising, because the handler reads them only
            // later, when Revit calls Execute.
            _handler.SetTopoSets(topoSets);
            _handler.SetMode(StartSplitMode.Start);
            _event.Raise();
        }

        public void ProceedNext()
        {
            _handler.SetMode(StartSplitMode.Next);
            _event.Raise();
        }
        
    }
}
