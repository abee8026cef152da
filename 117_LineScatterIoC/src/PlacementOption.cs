/*
 * Bindable option pairing a display name with a ScatterMode and a visibility flag. Every setter
 * raises PropertyChanged, even when the value does not change.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ScatterOptions;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

internal sealed class PlacementOption : INotifyPropertyChanged
{
    private string _name = string.Empty;
    private ScatterMode _placementType = ScatterMode.Regular;
    private bool _isVisible = true;

    /// <summary>
    /// Values pass through the property setters, so events fire, though nothing can be subscribed
    /// yet.
    /// </summary>
    public PlacementOption(string name, ScatterMode placementType, bool IsVisible)
    {
        Name = name;
        PlacementType = placementType;
        this.IsVisible = IsVisible;
    }

    public event PropertyChangedEventHandler PropertyChanged;
    protected void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public string Name
    {
        get { return _name; }
        set { _name = value; OnPropertyChanged(nameof(Name)); }

    }

    public ScatterMode PlacementType
    {
        get { return _placementType; }
        set { _placementType = value; OnPropertyChanged(nameof(PlacementType)); }
    }

    public bool IsVisible
    {
        get { return _isVisible; }
        set { _isVisible = value; OnPropertyChanged(nameof(IsVisible)); }
    }

    /// <summary>
    /// Goes through IsVisible so that a checkbox change also raises PropertyChanged.
    /// </summary>
    public void SetVisibility(bool isChecked) => IsVisible = isChecked;

}
