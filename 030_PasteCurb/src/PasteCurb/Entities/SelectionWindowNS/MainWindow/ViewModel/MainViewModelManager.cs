/*
 * Holds one static SelectWindowViewModel shared by all callers. SetViewModel creates it on first
 * use from view settings stored in the active document, binds it to the window and closes that
 * window when the view model raises OnRequestClose. Later calls reuse the same view model until
 * Reset clears it. Most accessors dereference it with null-forgiving operators, so SetViewModel or
 * SetMainModel must run before them.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PasteCurb.Common.DTOClasses;
using PasteCurb.Entities.Storages;
using System.Windows;

namespace PasteCurb.Entities.SelectionWindowNS.MainWindow.ViewModel;

public class MainViewModelManager
{
    private static SelectWindowViewModel? _mainViewModel;

    /// <summary>
    /// Returns null, rather than throwing, when no view model is set or no type is selected.
    /// </summary>
    public ElementType? SelectedRailingType => _mainViewModel?.SelectedType;

    public static void SetMainModel(SelectWindowViewModel mainViewModel)
    {
        _mainViewModel = mainViewModel;
    }

    public static void ResetTypes()
    {
        _mainViewModel?.ResetRailingTypes();
    }

    public static ElementId GetRailingId()
    {
        return _mainViewModel!.SelectedType!.Id;
    }

    public static bool IsBound()
    {
        return _mainViewModel!.IsChain;
    }

    public static void SetIsSomethingSelected(bool value)
    {
        _mainViewModel!.IsSomethingSelected = value;
    }

    public static ViewInitialOptions GetOptions()
    {
        return new ViewInitialOptions(
            _mainViewModel!.IsChain,
            _mainViewModel.SelectedType!.Id,
            _mainViewModel.Option,
            _mainViewModel.IsBoundActive);
    }

    public static SelectWindowViewModel? GetViewModel()
    {
        return _mainViewModel;
    }

    public static void CloseView()
    {
        _mainViewModel!.CloseView();
    }

    public static void SetViewModel(Window view, UIApplication uiapp)
    {
        SetMainViewModelForView(uiapp);
        view.DataContext = _mainViewModel;
        // Every call adds another close handler to the shared view model. A close request
        // therefore closes each window bound since the last Reset.
        _mainViewModel!.OnRequestClose += (_, _) => view.Close();
    }

    private static void SetMainViewModelForView(UIApplication uiapp)
    {
        if (_mainViewModel != null)
        {
            return;
        }

        ViewInitialOptions options = StorageViewSettings.Get(uiapp.ActiveUIDocument.Document);
        _mainViewModel = new SelectWindowViewModel(uiapp, options);
    }

    public static void Reset()
    {
        _mainViewModel = null;
    }
}
