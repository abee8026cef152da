/*
 * Asks the user to confirm removing a list box item, then asks the link-file message which removal
 * action applies. Inside one Revit transaction it either unloads the link file that owns the item
 * or deletes the item itself. The view model's storage, list items and display style are then
 * reset before the commit.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using InsertCivilData.Common;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.MessagesManagerNS.LinkFileWillBeDeletedMessageNS;
using InsertCivilData.Entities.MultilangManagerNS;
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using InsertCivilData.IoC;
using System.Linq;

namespace InsertCivilData.Entities.ListBoxItemDeleterNS
{
    internal class ListBoxItemDeleter : IListBoxItemDeleter
    {
        private readonly ILinkFileWillBeDeletedMessage _linkFileWillBeDeletedMessage;

        public ListBoxItemDeleter(ILinkFileWillBeDeletedMessage linkFileWillBeDeletedMessage)
        {
            _linkFileWillBeDeletedMessage = linkFileWillBeDeletedMessage;
        }

        public void Delete(Document doc, ViewItem listBoxItem)
        {
            // Declining returns before the message is checked or a transaction is opened, so
            // nothing is changed.
            if (!ConfirmDeletion())
                return;

            // The removal action is decided here, before the transaction starts, and picks the
            // branch below.
            var result = _linkFileWillBeDeletedMessage.CheckAndPostMessage(listBoxItem);

            using (var transaction = new Transaction(doc))
            {
                var transactionName = Data.TransactionNamePrefix
                                                         +
                                                         IoCContainer
                                                             .ResolveMain<IMultiLangManager>()
                                                             .GetValue(MultiLangKey.TransactionDelete);
                transaction.Start(transactionName);

                // Any result other than Unload falls through to deleting the item itself.
                if (result == RemoveAction.Unload)
                {
                    UnloadFullFile(listBoxItem, doc);
                }
                else
                {
                    DeleteSelectedItem(doc, listBoxItem);
                }

                // Both resets run while the transaction is still open, so they happen before
                // Commit.
                ViewModelManager.ResetStorageAndItemsInListBox(doc);
                ViewModelManager.ResetDisplayStyleInStorage(doc);

                transaction.Commit();
            }
        }

        /// <summary>
        /// A LinkFile unloads itself. Any other item unloads the listed LinkFile whose LinkElements
        /// contains it. If no listed link file contains the item, nothing is unloaded.
        /// </summary>
        private void UnloadFullFile(ViewItem listBoxItem, Document doc)
        {
            if (listBoxItem is LinkFile)
            {
                listBoxItem.Unload(doc);
                return;
            }

            if (ViewModelManager.GetListBoxItems()
                    .Where(x => x is LinkFile)
                    .Cast<LinkFile>()
                    .FirstOrDefault(x => x.LinkElements.Contains(listBoxItem)) is not
                { } linkFile)
                return;

            linkFile.Unload(doc);
        }


        /// <summary>
        /// Shows a localized dialog with two command links. Only the first link counts as
        /// confirmation; the second link or any other dialog result returns false.
        /// </summary>
        private bool ConfirmDeletion()
        {
            var messageManager = IoCContainer.ResolveMain<IMultiLangManager>();
            var taskDialog = new TaskDialog(messageManager.GetValue(MultiLangKey.CaptionDeleteTaskDialog))
            {
                MainInstruction = messageManager.GetValue(MultiLangKey.InstructionDeleteTaskDialog)
            };

            taskDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink1,
                messageManager.GetValue(MultiLangKey.OkDeleteTaskDialog));
            taskDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink2,
                messageManager.GetValue(MultiLangKey.CancelDeleteTaskDialog));

            var result = taskDialog.Show();
            return result.Equals(TaskDialogResult.CommandLink1);
        }


        /// <summary>
        /// The item's own Delete does the removal, so each ViewItem subtype decides what deleting
        /// means.
        /// </summary>
        private void DeleteSelectedItem(Document document, ViewItem listBoxItem)
        {
            listBoxItem.Delete(document);
        }
    }
}
