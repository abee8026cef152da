/*
 * Code-behind for the add-link-file dialog. It sets the window icon from the multi-language
 * manager and exposes Close through ICloseable, so commands can close the window without referring
 * to its type.
 */
using InsertCivilData.IoC;
using InsertCivilData.Entities.MultilangManagerNS;
using InsertCivilData.Entities.Views.Misc.Components;

namespace InsertCivilData.Entities.Views.AddNewLinkFileViewNS.MVVM.View
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;

    /// <summary>
    /// Логика взаимодействия для AddNewLinkFileWindow.xaml
    /// </summary>
    public partial class AddNewLinkFileWindow : ICloseable
    {
        public AddNewLinkFileWindow()
        {
            Icon = IoCContainer.ResolveMain<IMultiLangManager>().GetIconImageSource();
            // Building a type from Microsoft.Xaml.Behaviors loads that assembly before
            // InitializeComponent parses the XAML; the instance is discarded.
            new Microsoft.Xaml.Behaviors.DefaultTriggerAttribute(typeof(Trigger), typeof(Microsoft.Xaml.Behaviors.TriggerBase), null);
            InitializeComponent();
        }

        void ICloseable.Close()
        {
            base.Close();
        }
    }
}
