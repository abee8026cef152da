/*
 * Tracks whether a workshared document is being synchronized with central by setting a flag when
 * synchronizing starts and clearing it when it finishes. Other code reads IsSynchronising to skip
 * work during a sync.
 */
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;

namespace InsertCivilData.Entities.SynchronisationManagerNS
{
    public class SynchronisationManager : ISynchronisationManager
    {
        #region Initialization

        public SynchronisationManager()
        {

        }

        #endregion

        #region Register

        public void Register(UIControlledApplication uiControlledApplication)
        {
            uiControlledApplication.ControlledApplication.DocumentSynchronizingWithCentral += StartSynch;
            uiControlledApplication.ControlledApplication.DocumentSynchronizedWithCentral += FinishSynch;
            // Starts from false on each registration, so a sync already under way when this runs
            // is not seen.
            IsSynchronising = false;
        }

        private void FinishSynch(object sender, DocumentSynchronizedWithCentralEventArgs e)
        {
            IsSynchronising = false;
        }

        private void StartSynch(object sender, DocumentSynchronizingWithCentralEventArgs e)
        {
            IsSynchronising = true;
        }

        /// <summary>
        /// Stays true if a synchronization starts but its finished event never arrives.
        /// </summary>
        public bool IsSynchronising { get; private set; }
        #endregion

        #region UnRegister

        /// <summary>
        /// Detaches the same handler methods added in Register; without this the manager keeps
        /// receiving events.
        /// </summary>
        public void UnRegister(UIControlledApplication uiControlledApplication)
        {
            uiControlledApplication.ControlledApplication.DocumentSynchronizingWithCentral -= StartSynch;
            uiControlledApplication.ControlledApplication.DocumentSynchronizedWithCentral -= FinishSynch;
        }
        #endregion

    }
}
