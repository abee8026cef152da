/*
 * Wraps one CAD layer group as a checkable list row, copying its name, selection state and layer
 * id, and notifies both WPF bindings and CheckedChange subscribers when the check state changes.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RevitExporterNS;
// ReSharper disable ExplicitCallerInfoArgument

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InsertCadLayersViewNS.MVVM.ViewModel;

internal class ListViewElement : INotifyPropertyChanged
{
    private string _name;
    private bool _isChecked;
    private ElementId _id;

    public string Name
    {
        get => _name;
        set
        {
            _name = value;
            OnPropertyChanged();
        }

    }
    public event Action CheckedChange;
    
    public bool IsChecked
    {
        get => _isChecked;
        set
        {
            // CheckedChange fires only when the value actually differs, for example false to true,
            // while PropertyChanged is raised on every assignment; during the constructor no
            // handler can be attached yet, so nothing reacts there.
            bool oldValue = IsChecked;
            _isChecked = value;

            if (oldValue != value)
                CheckedChange?.Invoke();

            OnPropertyChanged();
        }
    }

    public ListViewElement(CadLayerGroup cadLayerGroup)
    {
        Name = cadLayerGroup.Name;
        IsChecked = cadLayerGroup.IsSelected;
        _id = cadLayerGroup.LayerId;
    }
    public ElementId ElementId => _id;

    public event PropertyChangedEventHandler? PropertyChanged;
    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}
