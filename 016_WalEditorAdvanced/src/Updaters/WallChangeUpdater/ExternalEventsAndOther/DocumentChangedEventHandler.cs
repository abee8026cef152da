/*
 * Makes Revit perform one undo/redo-list operation and then rebuild voids for a stored set of
 * element ids. Execute hands the document and ids to a shared RebuildVoidsExternalEventHandler.
 * Unless the newest list entry is one of the two split or divide-by-face names, it also subscribes
 * to DocumentChanged and performs the operation through QuickAccessToolBarService. The callback
 * raises the rebuild event when a change's first transaction name is not one of those names, then
 * unsubscribes itself. SetIds must be called before the event runs.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;

using System.Collections.Generic;
using System.Linq;

using UIFrameworkServices;

namespace WalEditorAdvanced.Updaters.WallChangeUpdater.ExternalEventsAndOther
{
    public class DocumentChangedEventHandler : IExternalEventHandler
    {
        private Document doc;
        /// <summary>
        /// Static, so every instance shares one rebuild handler and one ExternalEvent, and the last
        /// Execute's document and ids apply.
        /// </summary>
        static RebuildVoidsExternalEventHandler rebildVoidsHandler = new RebuildVoidsExternalEventHandler();
        static ExternalEvent rebildVoids = ExternalEvent.Create(rebildVoidsHandler);
        private ICollection<ElementId> _elementIds;
        public DocumentChangedEventHandler()
        {
        }
        public void SetIds(ICollection<ElementId> elementIds)
        {
            _elementIds = elementIds;
        }
        public void Execute(UIApplication app)
        {
            Document doc = app.ActiveUIDocument.Document;
            rebildVoidsHandler.SetDoc(doc);
            rebildVoidsHandler.SetIds(_elementIds);
            // Removing first keeps the callback from being attached twice when Execute runs again
            // before a change arrives.
            doc.Application.DocumentChanged -= MetamorphoseInKurwaRevit;
            var keys = QuickAccessToolBarService.collectUndoRedoItems(true);
            // First throws on an empty undo/redo list.
            if (keys.ToList().First() != "Split Face and Split Face" && keys.ToList().First() != "Divide by Face and Divide by Face")
            {
                doc.Application.DocumentChanged += MetamorphoseInKurwaRevit;
                QuickAccessToolBarService.performMultipleUndoRedoOperations(true, 1);
            }
        }
        private void MetamorphoseInKurwaRevit(object sender, DocumentChangedEventArgs e)
        {
                if (e.GetTransactionNames().ToList().First() != "Split Face and Split Face" && e.GetTransactionNames().ToList().First() != "Divide by Face and Divide by Face")
                {
                    rebildVoids.Raise();
                    e.GetDocument().Application.DocumentChanged -= MetamorphoseInKurwaRevit;
                }
        }
        public string GetName()
        {
            return "Subscribe to metanagofiles..';";
        }
    }
}
