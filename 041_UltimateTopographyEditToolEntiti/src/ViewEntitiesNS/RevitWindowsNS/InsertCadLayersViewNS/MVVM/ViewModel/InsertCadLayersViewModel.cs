/*
 * Backs a layer-picking dialog. It holds a list of checkable layer entries, offers commands that
 * check, uncheck or invert all of them, and closes the window through ICloseable on OK or Cancel.
 * The constructor subscribes to each entry's CheckedChange, so every toggle recomputes
 * IsOkEnabled, which is true while at least one entry is checked. After the dialog closes, callers
 * read IsSucceed, which only the OK path sets to true, and GetSelectedLayerIds for the ids of the
 * checked entries.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

using Autodesk.Revit.DB;

using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InsertCadLayersViewNS.MVVM.ViewModel;

internal class InsertCadLayersViewModel : INotifyPropertyChanged
{
  public event PropertyChangedEventHandler? PropertyChanged;
  protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
  {
    if (PropertyChanged is null) return;
    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
  }

  public RelayCommand<ICloseable> OkCommand =>
      new RelayCommand<ICloseable>(Ok);

  public RelayCommand<ICloseable> CancelCommand =>
      new RelayCommand<ICloseable>(Cancel);

  public RelayCommand CheckAllCommand =>
      new RelayCommand(CheckAll);

  public RelayCommand UncheckAllCommand =>
      new RelayCommand(UncheckAll);

  public RelayCommand InvertAllCommand =>
      new RelayCommand(InvertAll);

  /// <summary>
  /// Each toggle that changes a value fires CheckedChange, so IsOkEnabled is recomputed per item.
  /// For example, if only the first of three entries is checked, inverting leaves the other two
  /// checked and OK enabled.
  /// </summary>
  private void InvertAll(object obj)
  {
    foreach (ListViewElement item in Source)
      item.IsChecked = !item.IsChecked;
  }

  private void UncheckAll(object obj)
  {
    foreach (ListViewElement item in Source)
      item.IsChecked = false;
  }

  private void CheckAll(object obj)
  {
    foreach (ListViewElement item in Source)
      item.IsChecked = true;
  }

  private void Cancel(ICloseable? obj)
  {
    obj?.Close();
  }

  private void Ok(ICloseable? obj)
  {
    obj!.Close();
    // Cancel leaves this flag false, so only this path marks the dialog as succeeded.
    _isSucceed = true;
  }

  public IList<ListViewElement> Source
  {
    get
    {
      return _source;
    }
    set
    {
      _source = value;
      OnPropertyChanged(nameof(Source)!);
    }
  }

  public bool IsOkEnabled
  {
    get
    {
      return _isOkEnabled;
    }
    set
    {
      _isOkEnabled = value;
      OnPropertyChanged(nameof(IsOkEnabled));
    }
  }

  private IList<ListViewElement> _source;

  private bool _isSucceed;
  private bool _isOkEnabled;

  /// <summary>
  /// Source must be set before WriteToEvent and CheckIsOkEnabled, because both iterate it. The
  /// final check covers entries that were already checked, since their constructor-time changes
  /// fired before any handler was attached.
  /// </summary>
  public InsertCadLayersViewModel(IList<ListViewElement> styles)
  {
    _isSucceed = false;

    IsOkEnabled = false;

    Source = styles;
    WriteToEvent();
    CheckIsOkEnabled();
  }

  /// <summary>
  /// Hooks only the entries held in Source when the view model is constructed.
  /// </summary>
  private void WriteToEvent()
  {
    foreach (ListViewElement el in Source)
      el.CheckedChange += CheckIsOkEnabled;
  }

  private void CheckIsOkEnabled()
  {
    // An empty Source gives false, so OK stays disabled.
    IsOkEnabled = Source.Any(x => x.IsChecked);
  }

  public bool IsSucceed
  {
    get
    {
      return _isSucceed;
    }
  }

  public IList<ElementId> GetSelectedLayerIds
  {
    get
    {
      // Builds a new list on each read, keeping the order of Source.
      return Source.Where(x => x.IsChecked).Select(s => s.ElementId).ToList();
    }
  }
}
