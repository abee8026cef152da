/*
 * Wraps one document's updater service and records the document key ListUpdaterController searches
 * by. isInit marks whether Run or Stop has been called; if neither has, GetState first runs the
 * service, so querying a fresh controller starts it.
 */
using WalEditorAdvancedServices.IoC;

namespace WalEditorAdvancedServices
{
    public class UpdaterController
    {
        /// <summary>
        /// Compared by ListUpdaterController.GetIdx to find this controller.
        /// </summary>
        internal string id;
        private Autodesk.Revit.DB.Document doc;
        private UpdaterControlerService updaterControlerService;
        /// <summary>
        /// Set true by Run and Stop, and reset to false by
        /// ListUpdaterController.BacktoOriginalState.
        /// </summary>
        internal bool isInit = false;
        public UpdaterController(Autodesk.Revit.DB.Document doc)
        {
            this.doc = doc;
            updaterControlerService = new UpdaterControlerService(doc);
            this.id = IoC.IoCContainer.documentAdv.Id(doc);
        }

        public void Stop(bool useTransaction = true)
        {
            updaterControlerService.Stop(useTransaction);
            isInit = true;
        }
        public void Run(bool useTransaction = true)
        {
            updaterControlerService.Run(useTransaction);
            isInit = true;
        }
        public UpdaterState GetState( bool useTransaction = true)
        {
            if (!isInit)
            {
                // Example: a new controller has isInit false, so this Run sets the shared flag and
                // isInit, and GetState returns Working.
                Run(useTransaction);
            }
            return   updaterControlerService.GetState(useTransaction);
        }
    }
}
