/*
 * Keeps per-document updater controllers and forwards stop, run, state and reset calls to the one
 * whose key matches the document. The key comes from the same IDocumentAdv.Id each
 * UpdaterController stores when built, so a controller must be in Controllers before any call for
 * its document.
 */
using System.Collections.Generic;
using WalEditorAdvancedServices.IoC;

namespace WalEditorAdvancedServices
{
    class ListUpdaterController
    {
        public List<UpdaterController> Controllers = new List<UpdaterController>();
        public int GetIdx(Autodesk.Revit.DB.Document doc)
        {
            string targetId = IoC.IoCContainer.documentAdv.Id(doc);
            // FindIndex gives -1 when no key matches; callers index Controllers with it directly,
            // so an unregistered document throws ArgumentOutOfRangeException.
            return Controllers.FindIndex(c => c.id == targetId);
        }
        internal void Stop(Autodesk.Revit.DB.Document doc, bool useTransaction = true)
        {
            int idx = GetIdx(doc);
            Controllers[idx].Stop(useTransaction);
        }
        internal void Run(Autodesk.Revit.DB.Document doc, bool useTransaction = true)
        {
            int idx = GetIdx(doc);
            Controllers[idx].Run(useTransaction);
        }
        internal UpdaterState GetState(Autodesk.Revit.DB.Document doc, bool useTransaction = true)
        {
            int idx = GetIdx(doc);
            return Controllers[idx].GetState(useTransaction);
        }
        internal void BacktoOriginalState(Autodesk.Revit.DB.Document doc)
        {
            int idx = GetIdx(doc);
            // Clearing isInit makes that controller's next GetState call Run again, returning it
            // to Working.
            Controllers[idx].isInit = false;
        }
    }
}
