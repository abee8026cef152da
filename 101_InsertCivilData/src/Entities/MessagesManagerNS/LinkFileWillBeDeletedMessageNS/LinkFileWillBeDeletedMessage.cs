/*
 * Decides whether removing a list item will leave a link file with no live elements and, if so,
 * asks the user in a Revit task dialog what to do with that link file. CheckAndPostMessage first
 * runs the check in IsWarningMessageNeeded. Only when the check says yes does ShowWarningMessage
 * open the dialog. The result it returns is Nothing, Unload or Delete.
 */
using System.Linq;
using InsertCivilData.Common;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.MultilangManagerNS;
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using InsertCivilData.IoC;
using Unity;

namespace InsertCivilData.Entities.MessagesManagerNS.LinkFileWillBeDeletedMessageNS
{
    internal class LinkFileWillBeDeletedMessage : ILinkFileWillBeDeletedMessage
    {
        public LinkFileWillBeDeletedMessage()
        {
        }

        /// <summary>
        /// Returns RemoveAction.Nothing without showing anything when no warning is needed;
        /// otherwise the choice comes from the user's answer in the dialog.
        /// </summary>
        public RemoveAction CheckAndPostMessage(ViewItem listBoxItem)
        {
            if (!IsWarningMessageNeeded(listBoxItem))
            {
                return RemoveAction.Nothing;
            }

            return ShowWarningMessage();
        }

        /// <summary>
        /// A warning is needed when the item is a link file itself, when it is not a LinkElement,
        /// or when no link file in the view model's list contains it.
        /// </summary>
        private bool IsWarningMessageNeeded(ViewItem listBoxItem)
        {
            if (listBoxItem.IsLinkFileItem)
            {
                return true;
            }

            LinkElement linkElement = listBoxItem as LinkElement;
            
            if (linkElement == null)
            {
                return true;
            }

            // Finds the link file that owns this element by searching every list item flagged as a
            // link file; the Cast assumes each flagged item is a LinkFile.
            LinkFile lFile = ViewModelManager
                .GetListBoxItems()
                .Where(x => x.IsLinkFileItem)
                .Cast<LinkFile>()
                .Where(x => x != null)
                .FirstOrDefault(x => x.LinkElements.Contains(linkElement));


            if (lFile == null)
            {
                return true;
            }

            // The element being removed is excluded so that only its siblings are checked; for
            // example, with siblings A (Deleted) and B, removing B leaves {A}, which is all
            // Deleted, so the warning is shown.
            var list = lFile.LinkElements.Except(new System.Collections.Generic.List<LinkElement>() { linkElement});

            // All returns true on an empty sequence, so a link file whose only element is being
            // removed also triggers the warning.
            return list.All(x => x.Status.Equals(Status.Deleted));
        }

        private RemoveAction ShowWarningMessage()
        {
            Autodesk.Revit.UI.TaskDialog warningMessage = new Autodesk.Revit.UI.TaskDialog("Warning!");
            
            IMultiLangManager multiLangManager = IoCContainer.ResolveMain<IMultiLangManager>();
            
            warningMessage.MainInstruction = multiLangManager.GetValue(MultiLangKey.MsgLinkFileWillBeDeleted);

            // With cancellation off, the user must pick one of the two command links.
            warningMessage.AllowCancellation = false;

            warningMessage.AddCommandLink(Autodesk.Revit.UI.TaskDialogCommandLinkId.CommandLink1,
                                         multiLangManager.GetValue(MultiLangKey.LinkFileWillBeDeletedMessageRemove));

            warningMessage.AddCommandLink(Autodesk.Revit.UI.TaskDialogCommandLinkId.CommandLink2,
                                          multiLangManager.GetValue(MultiLangKey.LinkFileWillBeDeletedMessageUnload),
                                          multiLangManager.GetValue(MultiLangKey.LinkFileWillBeDeletedMessageUnloadSupport));

            var command = warningMessage.Show();

            // Only the second link maps to Unload; the first link and any other result map to
            // Delete.
            if(command == Autodesk.Revit.UI.TaskDialogResult.CommandLink2) { return RemoveAction.Unload; }
            else { return RemoveAction.Delete; }
        }
    }
}
