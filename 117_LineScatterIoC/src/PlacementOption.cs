using System.ComponentModel;
using System.Runtime.CompilerServices;
using ValueConverters;

/// <summary>
/// Bindable placement choice; each setter raises PropertyChanged even when the value is unchanged.
/// </summary>
internal sealed class PlacementOption : INotifyPropertyChanged
{
    private string _name = string.Empty;
    private PlacementKind _placementType = PlacementKind.Regular;
    private bool _isVisible = true;

    public PlacementOption(string name, PlacementKind placementType, bool IsVisible)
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

    public PlacementKind PlacementType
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
    /// Lets a checkbox handler set visibility directly.
    /// </summary>
    public void SetVisibility(bool isChecked) => IsVisible = isChecked;

}
