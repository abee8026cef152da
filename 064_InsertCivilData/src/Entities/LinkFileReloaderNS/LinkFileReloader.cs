/*
 * Reloads a link file from a new path inside one Revit transaction. If ReloadLinkFile fails, the
 * transaction is rolled back and nothing else is changed. On success, the list box and stored data
 * are updated through ViewModelManager before the commit.
 */
using Autodesk.Revit.DB;
using InsertCivilData.Common;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.MultilangManagerNS;
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using InsertCivilData.IoC;

namespace InsertCivilData.Entities.LinkFileReloaderNS
{
    internal class LinkFileReloader : ILinkFileReloader
    {
        public LinkFileReloader()
        {
        }

        public void Reload(Document doc, LinkFile linkFile, string path)
        {
            using (var transaction = new Transaction(doc))
            {
                // The transaction name is the shared prefix plus the localized text for the reload
                // action.
                transaction.Start(
                    Data.TransactionNamePrefix + IoCContainer.ResolveMain<IMultiLangManager>()
                        .GetValue(MultiLangKey.TransactionReload));
                // The element collection is read before the reload, and that collection is what
                // gets removed from the list box afterwards.
                var items = linkFile.LinkElements;
                var reloadSuccessful = linkFile.ReloadLinkFile(doc, path);
                if (!reloadSuccessful)
                {
                    transaction.RollBack();
                    return;
                }

                // The old items are removed first, then the reloaded file's items are added, and
                // only then are the storage and display style reset, all before the commit.
                ViewModelManager.RemoveItemsFromBox(items);
                ViewModelManager.AddItemsFromExistingLinkFile(linkFile);
                ViewModelManager.ResetStorageAndItemsInListBox(doc);
                ViewModelManager.ResetDisplayStyleInStorage(doc);

                transaction.Commit();
            }
        }
    }
}
