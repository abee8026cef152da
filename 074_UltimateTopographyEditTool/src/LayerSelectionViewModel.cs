/*
 * Drives a layer picker. It wraps each CAD layer in a SelectableItem sorted by name, offers
 * check-all, uncheck-all and invert, and enables OK only while at least one item is checked. OK
 * and Cancel both call Load on the window passed as the command parameter, but only OK sets
 * IsSucceed. GetSelectedLayerIds then gives the ids of the checked items.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class LayerSelectionViewModel : INotifyPropertyChanged
{
    private bool _isSucceed;
    private IList<SelectableItem> _source;
    private bool _isOkEnabled;

    /// <summary>
    /// Source must be set before CheckLayersSelection, which computes the initial OK state. It must
    /// also be set before SubscribeToLayers, which registers that same check on every item.
    /// </summary>
    public LayerSelectionViewModel(IList<CadLayerItem> layers)
    {
        _isSucceed = false;
        IsOkEnabled = false;
        Source = GetInitialLayers(layers);
        OkCommand = new RelayCommand<IDataLoader>(Ok);
        CancelCommand =  new RelayCommand<IDataLoader>(Cancel);
        CheckAllCommand = new RelayCommand(CheckAll);
        UncheckAllCommand = new RelayCommand(UnCheckAll);
        InvertAllCommand = new RelayCommand(InvertAll);
        CheckLayersSelection();
        SubscribeToLayers();
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    protected void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public RelayCommand<IDataLoader> OkCommand { get; }
    public RelayCommand<IDataLoader> CancelCommand { get; }
    public RelayCommand CheckAllCommand { get; }
    public RelayCommand UncheckAllCommand { get; }
    public RelayCommand InvertAllCommand { get; }

    private void InvertAll(object? sender)
    {
        foreach (var layer in Source)
        {
            layer.IsChecked = !layer.IsChecked;
        }
    }

    private void UnCheckAll(object? sender)
    {
        foreach (var layer in Source)
        {
            layer.IsChecked = false;
        }
    }

    private void CheckAll(object? sender)
    {
        foreach (var layer in Source)
        {
            layer.IsChecked = true;
        }
    }

    /// <summary>
    /// Tolerates a null window. It never sets IsSucceed, so a cancelled dialog reads as not
    /// succeeded.
    /// </summary>
    private void Cancel(IDataLoader? window)
    {
        window?.Load();
    }

    /// <summary>
    /// Load runs before the flag is set, so IsSucceed is still false while Load executes.
    /// </summary>
    private void Ok(IDataLoader window)
    {
        window.Load();
        _isSucceed = true;
    }

    public IList<SelectableItem> Source
    {
        get => _source;
        set
        {
            _source = value;
            OnPropertyChanged(nameof(Source));
        }
    }

    public bool IsOkEnabled
    {
        get => _isOkEnabled;
        set
        {
            _isOkEnabled = value;
            OnPropertyChanged(nameof(IsOkEnabled));
        }
    }

    private void SubscribeToLayers()
    {
        foreach (var layer in Source)
        {
            layer.AddCheckedChanged(CheckLayersSelection);
        }
    }

    private void CheckLayersSelection()
    {
        IsOkEnabled = Source.Any(i => i.IsChecked);
    }

    private IList<SelectableItem> GetInitialLayers(IList<CadLayerItem> layers)
    {
        return layers.Select(i => new SelectableItem(i!)).OrderBy(i => i.Name).ToList();
    }

    public bool IsSucceed => _isSucceed;

    /// <summary>
    /// Builds a new list on each read, in Source order, which is sorted by layer name.
    /// </summary>
    public IList<ElementId> GetSelectedLayerIds =>
        Source.Where(i => i.IsChecked).Select(i => i.OriginalElementId).ToList();
}
