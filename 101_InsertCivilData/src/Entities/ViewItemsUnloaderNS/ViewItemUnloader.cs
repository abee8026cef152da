/*
 * Unloads a view item from a document in one transaction, named with the shared prefix plus
 * localized text. The item's unload and the resets of storage, list box items and display style
 * all run inside that transaction, so they commit together.
 */
using Autodesk.Revit.DB;
using InsertCivilData.Common;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.MultilangManagerNS;
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using InsertCivilData.IoC;

namespace InsertCivilData.Entities.ViewItemsUnloaderNS
{
    internal class ViewItemUnloader : IViewItemUnloader
    {
        public ViewItemUnloader()
        {
        }

        public void Unload(Document doc, ViewItem viewItem)
        {
            using var transaction = new Transaction(doc);
            transaction.Start(Data.TransactionNamePrefix + IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.TransactionUnload));
            viewItem.Unload(doc);
            ViewModelManager.ResetStorageAndItemsInListBox(doc);
            ViewModelManager.ResetDisplayStyleInStorage(doc);
            // If any earlier step throws, disposing the started but uncommitted transaction rolls
            // all of these changes back.
            transaction.Commit();
        }
    }
}
