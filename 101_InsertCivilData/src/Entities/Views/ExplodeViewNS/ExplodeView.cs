/*
 * Explodes a selected view item in the active Revit document, either at once or after the user
 * goes through the civil-element dialog. Show must set the document first, because PostProcess
 * runs the explode and two ViewModelManager resets inside one transaction on it. When the dialog
 * is used, the view model's result decides whether to stop and hand that result back or to go on
 * and explode.
 */
using System.Windows.Interop;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using InsertCivilData.Common;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.MultilangManagerNS;
using InsertCivilData.Entities.Views.CivilElementViewNS.MVVM.View;
using InsertCivilData.Entities.Views.CivilElementViewNS.MVVM.VIewModel;
using InsertCivilData.Entities.Views.CivilElementViewNS.ViewModelFactoryNS;
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using InsertCivilData.IoC;

namespace InsertCivilData.Entities.Views.ExplodeViewNS;

internal class ExplodeView : IExplodeView
{
    private readonly IViewModelFactory _viewModelFactory;
    private Document _doc;

    public ExplodeView(IViewModelFactory viewModelFactory)
    {
        _viewModelFactory = viewModelFactory;
    }

    public ViewResult Show(UIApplication uiApplication, ViewItem listBoxItem, ExplodeAction explodeAction, nint intPtr)
    {
        // Must run before either branch, since PostProcess opens its transaction on _doc.
        InitVariables(uiApplication);
        // Explode skips the dialog, ExplodeWithView shows it first, and any other action returns
        // NotSucceed without touching the document.
        return explodeAction switch
        {
            ExplodeAction.Explode => PostProcess(listBoxItem),
            ExplodeAction.ExplodeWithView => ShowViewAndPostProcess(listBoxItem, intPtr),
            _ => ViewResult.NotSucceed
        };
    }
    private ViewResult ShowViewAndPostProcess(ViewItem listBoxItem, nint intPtr)
    {
        CivilElementView view = new();
        var viewHandler = new WindowInteropHelper(view).Handle;
        CivilElementsViewModel vm = _viewModelFactory.GetViewModel(listBoxItem, WindowMode.Explode, viewHandler);
        view.DataContext = vm;
        SetStartUpLocation(view);
        SetFather(view, intPtr);
        // Blocks until the dialog closes, after which the view model holds the user's outcome.
        view.ShowDialog();

        var returnState = vm.GetResult().Item2;

        // RestartToMaterialBrowser or NotSucceed is returned at once without exploding; any other
        // result leads to PostProcess, whose result is returned instead.
        return IsReturn(returnState) ? returnState : PostProcess(listBoxItem);
    }

    private bool IsReturn(ViewResult viewResult)
    {
        return viewResult.Equals(ViewResult.RestartToMaterialBrowser) || viewResult.Equals(ViewResult.NotSucceed);
    }

    private static void SetFather(System.Windows.Window window, nint intPtr)
    {
        new WindowInteropHelper(window).Owner = intPtr;
    }

    private ViewResult PostProcess(ViewItem listBoxItem)
    {
        // The explode and both resets share one transaction so they commit together; the using
        // disposes the transaction when the method leaves.
        using var transaction = new Transaction(_doc);
        transaction.Start(Data.TransactionNamePrefix + IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.TransactionExplode));
            var viewResult = listBoxItem.Explode(_doc);
            // Runs after Explode, so the stored items and display style are rebuilt from the
            // exploded state.
            ViewModelManager.ResetStorageAndItemsInListBox(_doc);
            ViewModelManager.ResetDisplayStyleInStorage(_doc);
        transaction.Commit();

        return viewResult;
    }
    
    private void InitVariables(UIApplication uiApplication)
    {
        _doc = uiApplication.ActiveUIDocument.Document;
    }

    private void SetStartUpLocation(System.Windows.Window window)
    {
        window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
    }
}
