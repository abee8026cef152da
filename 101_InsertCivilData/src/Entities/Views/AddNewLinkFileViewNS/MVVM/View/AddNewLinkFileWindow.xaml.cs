/*
 * Code-behind for the dialog window: it sets the localized icon before the XAML loads and exposes
 * Close through ICloseable, so the view model's commands can close it without knowing the window
 * type.
 */
using InsertCivilData.Entities.MultilangManagerNS;
using InsertCivilData.Entities.Views.Misc.Components;
using InsertCivilData.IoC;
using System.Windows;
using Microsoft.Xaml.Behaviors;

namespace InsertCivilData.Entities.Views.AddNewLinkFileViewNS.MVVM.View;

public partial class AddNewLinkFileWindow : ICloseable
{
    public AddNewLinkFileWindow()
    {
        var multiLangManager = IoCContainer.ResolveMain<IMultiLangManager>();
        Icon = multiLangManager.GetIconImageSource();
        var test = new DefaultTriggerAttribute(typeof(Trigger), typeof(Microsoft.Xaml.Behaviors.TriggerBase), null);
        InitializeComponent();
    }
    void ICloseable.Close() => Close();
}
