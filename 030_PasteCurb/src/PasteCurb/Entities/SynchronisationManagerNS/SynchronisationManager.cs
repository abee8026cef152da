/*
 * Tracks whether a synchronise-with-central is in progress with one flag. The flag is true from
 * the synchronizing event until the synchronized event. Register must be called with the
 * application for the flag to change from its initial false. It is shared by all open documents.
 */
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;

namespace PasteCurb.Entities.SynchronisationManagerNS
{
    public class SynchronisationManager : ISynchronisationManager
    {
        private bool _isSynchronisationActive;
        public SynchronisationManager()
        {
            SetIsActive(false);
        }
        public bool IsSynchronisationActive => _isSynchronisationActive;

        private void SetIsActive(bool value)
        {
            _isSynchronisationActive = value;
        }

        public void Register(UIControlledApplication uiControlledApplication)
        {
            // Both events use the same method name, and the overload is chosen by the event
            // argument type: synchronizing sets true, synchronized sets false.
            uiControlledApplication.ControlledApplication.DocumentSynchronizingWithCentral += OnSynchronisationSet;
            uiControlledApplication.ControlledApplication.DocumentSynchronizedWithCentral += OnSynchronisationSet;
        }

        private void OnSynchronisationSet(object sender, DocumentSynchronizedWithCentralEventArgs e)
        {
            SetIsActive(false);
        }

        private void OnSynchronisationSet(object sender, DocumentSynchronizingWithCentralEventArgs e)
        {
            SetIsActive(true);
        }
    }
}
