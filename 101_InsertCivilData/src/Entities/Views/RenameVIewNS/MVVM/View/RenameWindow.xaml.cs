/*
 * Code-behind for the rename dialog. It sets the icon and loads the behaviors assembly before
 * building the XAML.
 */
using System.Windows;
using InsertCivilData.Entities.Views.Misc.Components;
using InsertCivilData.Entities.MultilangManagerNS;
using InsertCivilData.IoC;


namespace InsertCivilData.Entities.Views.RenameVIewNS.MVVM.View;

public partial class RenameWindow : ICloseable
{
    public RenameWindow()
    {
        Icon = IoCContainer.ResolveMain<IMultiLangManager>().GetIconImageSource();
        new Microsoft.Xaml.Behaviors.DefaultTriggerAttribute(typeof(Trigger), typeof(Microsoft.Xaml.Behaviors.TriggerBase), null);
        InitializeComponent();
    }
}
