using System.Windows;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

/// <summary>
/// The other half of the settings window's view model (TotalPlantCountOptionWindow.xaml.cs).
/// </summary>
internal sealed partial class ScheduleOptionsViewModel
{
    /// <summary>
    /// The note on the categories shows where schedules take several categories, which the schedule
    /// builder does from 2022 on.
    /// </summary>
    private Visibility GetMultiCategoryPartVisibility()
    {
        return ServiceLocator.GetService<ApplicationBase>().IsRevit2022OrLater() ? Visibility.Visible : Visibility.Collapsed;
    }
}
