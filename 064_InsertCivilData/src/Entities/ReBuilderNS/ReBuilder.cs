using System.IO;
using Autodesk.Revit.DB;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.MultilangManagerNS;
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using InsertCivilData.IoC;

namespace InsertCivilData.Entities.ReBuilderNS;

/// <summary>
/// Reloads a linked civil data file and refreshes the stored UI state in a single transaction.
/// </summary>
internal class ReBuilder : IReBuilder
{
    public void Rebuild(Autodesk.Revit.DB.Document doc, LinkElement linkElement)
    {
        // A missing file is skipped silently and no transaction is opened.
        if (!IsFileExist(linkElement))
            return;

        using (Transaction f = new Transaction(doc))
        {
            f.Start(InsertCivilData.Common.Data.TransactionNamePrefix +
                    IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.TransactionRebuild));
            linkElement.ReLoad(doc);

            // The storage resets run inside the same transaction so they commit or roll back
            // together with the reload.
            ViewModelManager.ResetStorageAndItemsInListBox(doc);
            ViewModelManager.ResetDisplayStyleInStorage(doc);
            f.Commit();
        }
    }

    private bool IsFileExist(LinkElement linkElement)
    {
        return File.Exists(linkElement.FilePath);
    }
}
