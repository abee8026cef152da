/*
 * A row showing a name and a count beside a checkbox, whose checked state is copied into the
 * public IsChecked field.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace AlignmentCreator.MVVM.Views.UserControls.Controls
{
    /// <summary>
    /// Logique d'interaction pour FilterElementUserControl.xaml
    /// </summary>
    public partial class FilterElementUserControl : UserControl
    {
        public bool IsChecked = false;
        /// <summary>
        /// Hides the inherited FrameworkElement.Name, so assigning this field does not rename the
        /// WPF element.
        /// </summary>
        public string Name = string.Empty;
        public int Count = 0;

        /// <summary>
        /// Does not call InitializeComponent, so NameLabel and CountLabel are not created by this
        /// constructor.
        /// </summary>
        public FilterElementUserControl()
        {
        }

        public FilterElementUserControl(string name, int count)
        {
            this.InitializeComponent();
            this.Name = name;
            this.Count = count;
            NameLabel.Text = this.Name;
            CountLabel.Text = this.Count.ToString();
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // The cast throws if the toggle reports null, as an indeterminate three-state box
            // does.
            IsChecked = (bool)( sender as ToggleButton ).IsChecked;
            ListView list = (ListView)this.Parent;
            int index = list.Items.IndexOf(this);
        }
    }
}
