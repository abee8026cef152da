/*
 * Deletes a set of elements and switches the active view through a Revit external event, so the
 * work runs later inside a valid API context. SplitTopoFinishEvent holds the event and hands the
 * ids and view to its handler before raising it, and the handler applies them in one transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using InsertCivilData.Common;
using System.Collections.Generic;

namespace InsertCivilData.Entities.SplitTopoFinishEventNS
{
    internal class SplitTopoFinishEvent : ISplitTopoFinishEvent
    {
        private ExternalEvent? _extEvent;
        private SplitTopoFinishHandler? _handler;

        #region Initialization

        public SplitTopoFinishEvent()
        {

        }

        /// <summary>
        /// Must run before Raise; Raise dereferences both fields without checks.
        /// </summary>
        public void Init()
        {
            _handler = new SplitTopoFinishHandler();
            _extEvent = ExternalEvent.Create(_handler);
        }
        #endregion

        #region Main methods

        /// <summary>
        /// The handler keeps the last values set, so raising again before Execute runs replaces the
        /// earlier ids and view.
        /// </summary>
        public void Raise(IList<ElementId> idsToDelete, View viewToSet)
        {
            _handler!.SetIdsToDelete(idsToDelete);
            _handler.SetViewToActivate(viewToSet);
            _extEvent!.Raise();
        }

        #endregion
    }
    internal class SplitTopoFinishHandler : IExternalEventHandler
    {
        private IList<ElementId>? _idsToDelete;
        private View? _view;

        #region Initialization

        public SplitTopoFinishHandler()
        {

        }
        #endregion

        #region IExternalEventHandler implementation

        /// <summary>
        /// The view is switched before the transaction starts, and the deletion happens inside a
        /// named transaction so it can be undone as one step.
        /// </summary>
        public void Execute(UIApplication uiApp)
        {
            var document = uiApp.ActiveUIDocument.Document;
            uiApp.ActiveUIDocument.ActiveView = _view;
            using var transaction = new Transaction(document);
            transaction.Start(Data.TransactionNamePrefix + Constants.DeleteTempModelLinesTransactionName);
            _ = document.Delete(_idsToDelete);
            _ = transaction.Commit();
        }

        #endregion

        #region Setters

        public void SetIdsToDelete(IList<ElementId> idsToDelete)
        {
            _idsToDelete = idsToDelete;
        }

        public void SetViewToActivate(View view)
        {
            _view = view;
        }

        public string GetName() => Constants.NameOfHandler;
        #endregion

    }
}
