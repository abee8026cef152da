/*
 * Checks a view item, may post a warning that its link file will be deleted, and returns the
 * remove action that results.
 */
using InsertCivilData.Common;
using InsertCivilData.Entities.MainViewItemNS;

namespace InsertCivilData.Entities.MessagesManagerNS.LinkFileWillBeDeletedMessageNS
{
    internal interface ILinkFileWillBeDeletedMessage
    {
        RemoveAction CheckAndPostMessage(ViewItem listBoxItem);
    }
}
