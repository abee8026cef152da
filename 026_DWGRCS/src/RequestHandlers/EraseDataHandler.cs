/*
 * Erases every block tracked in MainViewModel.lstRes from the document and then forgets them.
 * Execute wraps EraseData in a transaction group titled with localized text. EraseData does all
 * erasing in one transaction, so the erasures succeed or roll back together, and it also drops the
 * line graphics style cached on clBlocks.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DWGR;
using DWGRCS.MVVM.VM;
using System;

namespace DWGRCS.RequestHandlers
{
    class EraseDataHandler : IExternalEventHandler
    {
        private Autodesk.Revit.DB.Document doc;
        private UIDocument uidoc;

        public EraseDataHandler()
        {
        }

        public void Execute(UIApplication uiapp)
        {
            uidoc = uiapp.ActiveUIDocument;
            // The target is the document stored through ViewModelManager.SetDocument by the other
            // handlers, not the document of uidoc.
            doc = ViewModelManager.GetDocument();

            using (TransactionGroup trGroup = new TransactionGroup(doc))
            {
                trGroup.Start(Properties.Lang.langu.transactGrClearDataText);
                try
                {
                    EraseData(doc);
                }
                catch (Exception)
                {
                    trGroup.RollBack();
                }
                trGroup.Assimilate();
            }
        }

        public string GetName()
        {
            return "Erase data";
        }

        public static void EraseData(Autodesk.Revit.DB.Document doc)
        {
            using (Transaction t1 = new Transaction(doc, "Erasing blocks"))
            {
                try
                {
                    t1.Start();
                    // Each entry removes its own drawn elements; an exception at any point rolls
                    // back every erasure so far and returns before the lists below are cleared.
                    for (int i = 0; i <= MainViewModel.lstRes.Count - 1; i++)
                    {
                        MainViewModel.lstRes[i].EraseBlock(doc);
                    }

                    if (clBlocks.LineGraphicsStyle is not null)
                    {
                        clBlocks.LineGraphicsStyle = null;
                    }

                    t1.Commit();
                }
                catch (Exception ex)
                {
                    string s = ex.ToString();
                    t1.RollBack();
                    return;
                }
            }

            // The lists are cleared only after the transaction committed, so blocks whose
            // elements survived a rollback stay tracked.
            MainViewModel.lstRes.Clear();
            MainViewModel.lstBlocks.Clear();
        }
    }
}
