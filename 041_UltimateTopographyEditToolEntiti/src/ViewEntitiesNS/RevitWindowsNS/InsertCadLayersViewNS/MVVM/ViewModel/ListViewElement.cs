/*
 * Represents one checkable row of the layer list, built from a CadLayerGroup's name, selection
 * state and layer id. IsChecked raises CheckedChange only when its value actually changes, which
 * lets the owning view model recompute its OK state. PropertyChanged is raised on every set for UI
 * binding.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using Autodesk.Revit.DB;

using UltimateTopographyEditTool.Entities.CommonToolsNS.RevitExporterNS;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InsertCadLayersViewNS.MVVM.ViewModel;

internal class ListViewElement : INotifyPropertyChanged
{
  private string _name;
  private bool _isChecked;
  private ElementId _id;

  public string Name
  {
    get
    {
      return _name;
    }
    set
    {
      _name = value;
      OnPropertyChanged(nameof(Name)!);
    }
  }

  public event Action? CheckedChange;

  public bool IsChecked
  {
    get
    {
      return _isChecked;
    }
    set
    {
      // Setting the same value skips CheckedChange but still raises PropertyChanged. For example,
      // CheckAll on an already checked row only notifies the binding.
      var oldValue = IsChecked;
      _isChecked = value;
      if (oldValue != value)
        CheckedChange?.Invoke();
      OnPropertyChanged(nameof(IsChecked));
    }
  }

  public ListViewElement(CadLayerGroup cadLayerGroup)
  {
    Name = cadLayerGroup.Name;
    // No handler is attached yet, so this assignment raises no CheckedChange.
    IsChecked = cadLayerGroup.IsSelected;
    _id = cadLayerGroup.LayerId;
  }

  public ElementId ElementId => _id;

  public event PropertyChangedEventHandler? PropertyChanged;
  protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
  {
    if (PropertyChanged is null) return;
    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
  }
}
