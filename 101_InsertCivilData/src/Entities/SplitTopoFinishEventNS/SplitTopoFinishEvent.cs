/*
 * Deletes a set of elements and switches the active view through a Revit external event, so the
 * work runs later inside the API context rather than in the caller. Init creates the handler and
 * its ExternalEvent and must run before Raise. Raise stores the ids and view on the handler and
 * then queues the event. Execute activates the stored view, then deletes the stored ids inside one
 * transaction named from the shared prefix and a localized text.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using InsertCivilData.Common;
using InsertCivilData.Entities.MultilangManagerNS;
using InsertCivilData.IoC;

namespace InsertCivilData.Entities.SplitTopoFinishEventNS
{
    internal class SplitTopoFinishEvent : ISplitTopoFinishEvent
    {
        private ExternalEvent _extEvent;
        private SplitTopoFinishHandler _handler;

        public SplitTopoFinishEvent()
        {
        }

        public void Init()
        {
            _handler = new SplitTopoFinishHandler();
            _extEvent = ExternalEvent.Create(_handler);
        }

        public void Raise(IList<ElementId> idsToDelete, View viewToSet)
        {
            // Values sit on the handler and are read only when Execute runs, so a second Raise
            // before that replaces them.
            _handler.SetIdsToDelete(idsToDelete);
            _handler.SetViewToActivate(viewToSet);
            _extEvent.Raise();
        }
    }

    internal class SplitTopoFinishHandler : IExternalEventHandler
    {
        private IList<ElementId> _idsToDelete;
        private View _view;

        public SplitTopoFinishHandler()
        {
        }

        public void Execute(UIApplication uiApp)
        {
            var doc = uiApp.ActiveUIDocument.Document;
            uiApp.ActiveUIDocument.ActiveView = _view;
            using (var t = new Transaction(doc))
            {
                t.Start(Data.TransactionNamePrefix +
                        IoCContainer.ResolveMain<IMultiLangManager>()
                            .GetValue(MultiLangKey.TransactionFinishTopoExploding));
                doc.Delete(_idsToDelete);
                t.Commit();
            }
        }

        public void SetIdsToDelete(IList<ElementId> idsToDelete)
        {
            _idsToDelete = idsToDelete;
        }

        public void SetViewToActivate(View view)
        {
            _view = view;
        }

        public string GetName()
        {
            return "add_bottom_borders";
        }
    }
}
