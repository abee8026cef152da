/*
 * Content control with a string Header dependency property that defaults to empty; its static
 * constructor sets the default style key to its own type, so a theme style keyed to GroupExpander
 * supplies the template.
 */
using System.Windows;
using System.Windows.Controls;

namespace InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.View
{
    public class GroupExpander : ContentControl
    {
        public static readonly DependencyProperty HeaderProperty =
        DependencyProperty.Register("Header", typeof(string),
        typeof(GroupExpander), new PropertyMetadata(string.Empty));

        public string Header
        {
            get => (string)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        static GroupExpander()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GroupExpander),
            new FrameworkPropertyMetadata(typeof(GroupExpander)));
        }
    }
}
