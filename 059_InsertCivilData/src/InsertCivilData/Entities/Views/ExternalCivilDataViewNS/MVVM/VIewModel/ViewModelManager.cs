using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using InsertCivilData.Entities.MainViewItemNS;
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

    /// <summary>
    /// A copy of the window's rows (101's copy of this class), so callers may remove rows while going through it;
    /// empty before Init.
    /// </summary>
    public static IList<ViewItem> GetListBoxItems()
    {
        return _viewModel?.ListBoxItems.ToList() ?? new List<ViewItem>();
    }

    public static void RemoveItemsFromBox(IList<LinkElement> currentLinkElements)
    {
        foreach (var currentLinkElement in currentLinkElements)
            _viewModel?.ListBoxItems?.Remove(currentLinkElement);
    }

    /// <summary>
    /// Puts a listed file's elements right after its row, in their order; a file not listed adds nothing.
    /// </summary>
    public static void AddItemsFromExistingLinkFile(LinkFile linkFile)
    {
        if (_viewModel == null || !_viewModel.ListBoxItems.Contains(linkFile))
            return;
        var position = _viewModel.ListBoxItems.IndexOf(linkFile);
        for (var index = 0; index < linkFile.LinkElements.Count; ++index)
            _viewModel.ListBoxItems.Insert(position + 1 + index, linkFile.LinkElements[index]);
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
