/*
 * A bindable entry that pairs a display name with a PlacementType and a visibility flag. Every
 * setter raises PropertyChanged, even when the new value equals the old one. SetVisible goes
 * through IsVisible, so it notifies as well.
 */
using DisperseElementsNew.Common;
using DisperseElementsNew.MVVM;
using System.ComponentModel;

internal sealed class PlacementOption : INotifyPropertyChanged
{
    private string _name = string.Empty;
    private PlacementType _placement = PlacementType.Rectangular;
    bool _isVisible = true;

    /// <summary>
    /// Assigns through the properties, so each one raises PropertyChanged; no handler can be
    /// attached yet at this point, so no listener is notified.
    /// </summary>
    public PlacementOption(string _name, PlacementType _placement, bool _isVisible)
    {
        Name = _name;
        PlacementType = _placement;
        IsVisible = _isVisible;
    }

    public event PropertyChangedEventHandler PropertyChanged;
    protected void RaisePropertyChanged(string PropertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PropertyName));
    }

    public string Name
    {
        get => _name;
        set
        {
            _name = value;
            RaisePropertyChanged(nameof(Name));
        }
    }

    public PlacementType PlacementType
    {
        get => _placement;
        set
        {
            _placement = value;
            RaisePropertyChanged(nameof(PlacementType));
        }
    }

    public bool IsVisible
    {
        get => _isVisible;
        set
        {
            _isVisible = value;
            RaisePropertyChanged(nameof(IsVisible));
        }
    }

    public void SetVisible( bool _isEye)
    {
        IsVisible = _isEye;
    }
}
