/*
 * Backs a selection dialog over a list of checkable layer items and keeps the Ok button enabled
 * only while at least one item is checked. The constructor stores the list, computes the enabled
 * state, then attaches UpdateOkButton to every item's check-changed notification so later toggles
 * re-evaluate it. Ok and Cancel both clear state through the passed IStateClearer, but only Ok
 * sets IsSucceed, after which the caller reads the checked items' ids.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class LayerSelectionViewModel : INotifyPropertyChanged
{
    private IList<CheckableElementItem> layerInspectors;
    private bool _isSucceed;
    private bool _isOkEnabled;

    public LayerSelectionViewModel(IList<CheckableElementItem> layerComponents)
    {
        _isSucceed = false;
        IsOkEnabled = false;
        Source = layerComponents;
        // Must run after Source is assigned because it reads Source; with three items and one
        // checked, IsOkEnabled becomes true.
        UpdateOkButton();
        // Handlers attach only to the items in the list at this point.
        SubscribeToLayers();
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Command thực hiện hành động khi click vào nút Ok
    /// </summary>
    public RelayCommand2<IStateClearer> OkCommand => new RelayCommand2<IStateClearer>(OnOkClicked);

    /// <summary>
    /// Command thực hiện hành động khi click vào nút Cancel
    /// </summary>
    public RelayCommand2<IStateClearer> CancelCommand => new RelayCommand2<IStateClearer>(OnCancelClicked);

    /// <summary>
    /// Each read of these properties builds a new command instance.
    /// </summary>
    public RelayCommand CheckAllCommand => new RelayCommand(CheckAll, null);

    public RelayCommand UncheckAllCommand => new RelayCommand(UncheckAll, null);

    public RelayCommand InvertAllCommand => new RelayCommand(InvertAll, null);

    /// <summary>
    /// With two items checked and one unchecked, the result is one checked and two unchecked.
    /// </summary>
    private void InvertAll(object obj)
    {
        foreach (CheckableElementItem layerComponent in Source)
        {
            layerComponent.IsChecked = !layerComponent.IsChecked;
        }
    }

    private void UncheckAll(object obj)
    {
        foreach (CheckableElementItem layerComponent in Source)
        {
            layerComponent.IsChecked = false;
        }
    }

    private void CheckAll(object obj)
    {
        foreach (CheckableElementItem layerComponent in Source)
        {
            layerComponent.IsChecked = true;
        }
    }

    private void OnCancelClicked(IStateClearer v)
    {
        // Cancel accepts a null clearer and leaves IsSucceed false.
        v?.ClearState();
    }

    private void OnOkClicked(IStateClearer v)
    {
        // State is cleared before success is recorded, and the clearer is dereferenced without a
        // null check.
        v.ClearState();
        _isSucceed = true;
    }

    public IList<CheckableElementItem> Source
    {
        get => layerInspectors;
        set
        {
            layerInspectors = value;
            OnPropertyChanged(StringResolver.Lookup2(-1193635660));
        }
    }

    public bool IsOkEnabled
    {
        get => _isOkEnabled;
        set
        {
            _isOkEnabled = value;
            OnPropertyChanged(StringResolver.Lookup2(-1193635701));
        }
    }

    private void SubscribeToLayers()
    {
        foreach (CheckableElementItem x in Source)
        {
            x.AddCheckedChangedHandler(UpdateOkButton);
        }
    }

    private void UpdateOkButton()
    {
        IsOkEnabled = Source.Any(e => e.IsChecked == true);
    }

    /// <summary>
    /// Stays false until the Ok command has run.
    /// </summary>
    public bool IsSucceed => _isSucceed;

    /// <summary>
    /// Recomputed on every read, in the order of Source.
    /// </summary>
    public IList<ElementId> GetSelectedLayerIds => Source.Where(e => e.IsChecked == true).Select(e => e.ElementId).ToList();
}
