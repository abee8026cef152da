using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using InsertCivilData.IoC;
using RhinoImport.Entities;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;

namespace InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;

internal static class ViewModelManager
{
    #region Class members
    static ExternalCivilDataViewModel _viewModel;
    #endregion

    internal static void Init(ExternalCivilDataViewModel viewModel)
    {
        _viewModel = viewModel;
    }

    public static void ResetStorageAndItemsInListBox(Document document)
    {
    }

    public static void ResetDisplayStyleInStorage(Document doc)
    {
        // No-op until Init has supplied a view model.
        if (_viewModel is null) return;
        // Also returns when no display style item or style is selected.
        if (!(_viewModel.SelectedDisplayStyleItem?.DisplayStyle is { } currentValue)) return;
        var storage = IoCContainer.ResolveMain<InitialSettingsStorageNS.IInitialSettingsStorage>();
        var setting= storage.Get(doc);
        setting.DisplayStyle = currentValue;
        // The setting is read, changed and written back, so the other stored values are kept.
        storage.Set(doc,setting);
    }
}
