/*
 * Shows one filter entry as a name and a count in two text elements from its XAML, and mirrors its
 * check box state into the public IsChecked field when the checked handler runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace AlignmentCreator.MVVM.Views.UserControls.Controls
{
    public partial class FilterElementUserControl : UserControl
    {
        public bool IsChecked = false;
        public string Name = string.Empty;
        public int Count = 0;

        public FilterElementUserControl()
        {

        }

        /// <summary>
        /// Loads the XAML first, because NameText and CountText exist only after
        /// InitializeComponent, then copies both values into them as text.
        /// </summary>
        public FilterElementUserControl(string name, int count)
        {
            InitializeComponent();
            Name = name;
            Count = count;
            NameText.Text = $"{Name}";
            CountText.Text = $"{Count}";
        }

        private void OnCheckBoxChecked(object sender, RoutedEventArgs e)
        {
            // The sender is cast to ToggleButton and its nullable IsChecked is read with Value, so
            // an indeterminate (null) state would throw here.
            IsChecked = ((ToggleButton)sender).IsChecked.Value;
            var parent = (ListView)this.Parent;
            var index = parent.Items.IndexOf(this);
        }
    }
}
