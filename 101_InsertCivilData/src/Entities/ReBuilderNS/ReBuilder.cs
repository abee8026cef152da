/*
 * Reloads one link element from its source file and then resets the stored list items and display
 * style. All of this runs inside a single named transaction, so it forms one undo step. Nothing
 * happens when the file path no longer exists.
 */
using Autodesk.Revit.DB;
using System.IO;
using InsertCivilData.Common;
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using InsertCivilData.IoC;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.MultilangManagerNS;
namespace InsertCivilData.Entities.ReBuilderNS;

internal class ReBuilder : IReBuilder
{
    public ReBuilder()
    { }

    public void Rebuild(Document doc, LinkElement linkElement)
    {

        if (!IsFileExist(linkElement))
            return;

        using Transaction transaction = new(doc);

        // The transaction name is the shared prefix plus the localized "Rebuild" text.
        transaction.Start(Data.TransactionNamePrefix + IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.TransactionRebuild));

        linkElement.ReLoad(doc);

        ViewModelManager.ResetStorageAndItemsInListBox(doc);
        ViewModelManager.ResetDisplayStyleInStorage(doc);

        // Commit comes after both resets so a failure in any step leaves no partial change.
        transaction.Commit();

    }

    private bool IsFileExist(LinkElement linkElement)
    {
        return File.Exists(linkElement.FilePath);
    }
}
