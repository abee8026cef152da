/*
 * Code-behind for the external civil data window. It sets the window icon from the language
 * manager, then builds the XAML.
 */
using System.Windows;
using System.Windows.Controls;
using InsertCivilData.AddCivilDataNS;
using InsertCivilData.Common;
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using InsertCivilData.Entities.Views.Misc.Components;
using InsertCivilData.Entities.Views.Misc.DTO;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.MultilangManagerNS;
using InsertCivilData.Entities.StationIntervalCalculatorNS;
using InsertCivilData.Entities.UnitsConverter;
using InsertCivilData.IoC;


namespace InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.View;

public partial class ExternalCivilDataWindow : ICloseable
{
  public ExternalCivilDataWindow()
  {
    Icon = IoCContainer.ResolveMain<IMultiLangManager>().GetIconImageSource();
    // The attribute instance is thrown away. Constructing it references Microsoft.Xaml.Behaviors
    // types, so the runtime loads that assembly before InitializeComponent parses the XAML.
    new Microsoft.Xaml.Behaviors.DefaultTriggerAttribute(typeof(Trigger), typeof(Microsoft.Xaml.Behaviors.TriggerBase), null);
    InitializeComponent();
  }
}
