/*
 * Pairs a display name with an AssociatedSpiralType for one entry of the transition type list. It
 * also carries a visibility flag whose changes are reported through PropertyChanged.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace AlignmentCreator.Common.Data.Entities.CurveSettingsData;

public class AssociatedCurveTypeItem : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;
    
    protected virtual void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new(propertyName));
    }
    
    
    private string _name = string.Empty;
    public string Name { get => _name; set => _name = value; }
    
    
    private Enums.AssociatedSpiralType _curveType = Enums.AssociatedSpiralType.Various;
    public Enums.AssociatedSpiralType CurveType { get => _curveType; set => _curveType = value; }
    
    
    private bool _isVisible = true;
    public bool IsVisible { get => _isVisible; set
    {
        // Only IsVisible notifies, and only on an actual change; Name and CurveType are plain
        // storage.
        if (_isVisible != value)
        {
            _isVisible = value;
            OnPropertyChanged(nameof(IsVisible));
        }
    }
    }
    
    public AssociatedCurveTypeItem(string name, Enums.AssociatedSpiralType curveType)
    {
        Name = name;
        CurveType = curveType;
    }
    /// <summary>
    /// The copy keeps Name and CurveType but not IsVisible, so a clone of the hidden Various entry
    /// comes back visible.
    /// </summary>
    public AssociatedCurveTypeItem Clone()
    {
        return new(Name, CurveType);
    }
}
