/*
 * Code-behind for the station interval window. It sets the window icon from the language manager
 * and forces the Microsoft.Xaml.Behaviors assembly to load before InitializeComponent builds the
 * XAML.
 */
using System.Windows;
using InsertCivilData.Common;
using InsertCivilData.Entities.Views.Misc.Components;
using InsertCivilData.Entities.Views.Misc.DTO;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.MultilangManagerNS;
using InsertCivilData.Entities.StationIntervalCalculatorNS;
using InsertCivilData.Entities.UnitsConverter;
using InsertCivilData.IoC;


namespace InsertCivilData.Entities.Views.SetStationIntervalViewNS.MVVM.View;

public partial class StationIntervalWindow : ICloseable
{
    public StationIntervalWindow()
    {
        Icon = IoCContainer.ResolveMain<IMultiLangManager>().GetIconImageSource();
        new Microsoft.Xaml.Behaviors.DefaultTriggerAttribute(typeof(Trigger), typeof(Microsoft.Xaml.Behaviors.TriggerBase), null);
        InitializeComponent();
    }
}
