using System.ComponentModel;
using System.Windows;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups;
using SoftscapeArea.Entities.Groups;

namespace SoftscapeArea.View.IViews;

/// <summary>
/// One boundary style the window offers (SoftscapeViewModel.BoundaryStyles): its name, its icon, and
/// whether it can be chosen now (the free sketch is off while areas are placed on a host).
/// </summary>
public class BoundaryStyleItem : INotifyPropertyChanged
{
    private bool isEnabled = true;

    public event PropertyChangedEventHandler PropertyChanged;

    public DisplayItem<BoundaryStyleType> BoundaryName { get; set; }

    public DataTemplate BoundaryImage { get; set; }

    public bool IsEnabled
    {
        get => isEnabled;
        set
        {
            isEnabled = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsEnabled)));
        }
    }
}
