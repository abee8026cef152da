/*
 * Renames a LinkElement through a modal dialog owned by a native window handle. If the user
 * confirms a changed name, it writes that name into the instance Comments parameter of every Revit
 * element the LinkElement refers to. The work happens inside one named transaction. The item's
 * Name is then refreshed from those elements, and the selected display style is saved to storage.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using InsertCivilData.Common;
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using InsertCivilData.Entities.Views.RenameVIewNS.MVVM.View;
using InsertCivilData.Entities.Views.RenameVIewNS.MVVM.ViewModel;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.MultilangManagerNS;
using InsertCivilData.IoC;

#pragma warning disable CS8625

namespace InsertCivilData.Entities.Views.RenameVIewNS;


internal class RenameView : IRenameView
{
    public RenameView()
    {
    }

    public void RenameElements(UIApplication uiApp, ViewItem listBoxItem, IntPtr intPtr)
    {
        LinkElement listItem = listBoxItem as LinkElement;
        // Only LinkElement rows can be renamed. LinkFile and other items are ignored.
        if (listItem == null) return;
        RenameViewModel viewmodel = new RenameViewModel(listItem);
        RenameWindow view = new RenameWindow() {DataContext = viewmodel};
        SetFather(view, intPtr);
        view.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
        view.ShowDialog();
        if (viewmodel.IsOk() == false)
            return;
        RenameElementsPostAction(uiApp, listItem, viewmodel);
    }

    private void SetFather(System.Windows.Window view, IntPtr intPtr)
    {
        var helper = new System.Windows.Interop.WindowInteropHelper(view);
        // Setting the native owner handle ties the WPF dialog to the host window.
        helper.Owner = intPtr;
    }

    private void RenameElementsPostAction(UIApplication uiApp, LinkElement linkElement, RenameViewModel viewModel)
    {
        string newName = viewModel.NewName;
        var document = uiApp.ActiveUIDocument.Document;
        using Transaction transaction =
            new Transaction(document);
        transaction.Start(Data.TransactionNamePrefix + IoCContainer.ResolveMain<IMultiLangManager>()
                                                          .GetValue(MultiLangKey.TransactionResetComments));
        // Ids that no longer resolve, or elements without a Comments parameter, are skipped
        // through the null-conditional calls.
        foreach (ElementId id in linkElement.ElementIds)
        {
            Element element = document.GetElement(id);
            element?.get_Parameter
                (BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS)?.Set(newName);
        }

        // The name is read back from the elements instead of using newName, so the row shows what
        // the elements now hold.
        linkElement.Name = linkElement.GetNameFromElements();
        // This runs before Commit, so any document change it makes belongs to the same
        // transaction.
        ViewModelManager.ResetDisplayStyleInStorage(document);
        transaction.Commit();
    }
}
