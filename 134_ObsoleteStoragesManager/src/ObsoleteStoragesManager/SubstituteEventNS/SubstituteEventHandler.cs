/*
 * Runs a batch of storage managers against the active Revit document through an external event,
 * inside one transaction. SubstituteEvent stores the managers in its handler and raises the event.
 * Revit later calls Execute, which runs every manager. It commits if at least one succeeded and
 * shows a warning if any failed.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObsoleteStoragesManager.Interfaces;
using ObsoleteStoragesManager.MultiLang;
using System.Collections.Generic;
using System.Linq;

namespace ObsoleteStoragesManager.SubstituteEventNS
{
    public class SubstituteEvent
    {
        private readonly SubstituteEventHandler _handler;
        private readonly ExternalEvent _event;

        public SubstituteEvent()
        {
            _handler = CreateHandler();
            _event = ExternalEvent.Create(_handler);
        }

        public void Raise(IList<IObsoleteStorageManager> managers)
        {
            // While a raise is still pending, later calls are dropped, so the managers already set
            // are not replaced before Execute reads them.
            if (_event.IsPending) return;

            _handler.SetManagers(managers);
            _event.Raise();
        }

        private SubstituteEventHandler CreateHandler()
        {
            return new SubstituteEventHandler();
        }
    }

    public class SubstituteEventHandler : IExternalEventHandler
    {
        private IList<IObsoleteStorageManager> _managers;
        private Document _doc;

        public void Execute(UIApplication uiApp)
        {
            Initialise(uiApp);
            // The language path must be set before any failure warning looks up its strings.
            MultiLangController.InitializeMultiLang();
            using (var t = new Transaction(_doc))
            {
                t.Start("Substitute Obsolete Storages");
                if (SubstituteObsoleteStorages())
                {
                    t.Commit();
                }
                else
                {
                    t.RollBack();
                }
            }
        }

        private bool SubstituteObsoleteStorages()
        {
            // ToList forces every manager to run, even after a failure, so each one gets a status.
            var statusList = _managers.Select(TryToSubstituteStorage).ToList();

            if (statusList.Any(x => x == false))
            {
                ShowWarningMessage();
            }
            // If all managers fail, or the list is empty, this returns false and Execute rolls
            // back the transaction.
            return statusList.Any(x => x);
        }

        private void ShowWarningMessage()
        {
            var warningMessage =
                new TaskDialog(
                        MultiLangController.GetStringValueByVariableName(
                            "taskDialogLabelingTitle"))
                    {
                        MainInstruction = MultiLangController.GetStringValueByVariableName(
                            "taskDialogWarningMessage")
                    };

            warningMessage.Show();
        }

        private bool TryToSubstituteStorage(IObsoleteStorageManager manager)
        {
            // Any exception from a manager is caught and counted as a failure, so one manager
            // cannot stop the others.
            try {
                manager.SubstituteObsoleteStoragesWithNewOnes(_doc);
                return true;
            }
            catch
            {
                return false;
            }
        }

        private void Initialise(UIApplication uiApp)
        {
            _doc = uiApp.ActiveUIDocument.Document;
        }

        public string GetName()
        {
            return nameof(SubstituteEvent);
        }

        public void SetManagers(IList<IObsoleteStorageManager> managers)
        {
            _managers = managers;
        }
    }
}
