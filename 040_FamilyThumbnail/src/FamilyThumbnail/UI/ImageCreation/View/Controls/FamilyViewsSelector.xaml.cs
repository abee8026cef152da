/*
 * Loads the selector's XAML, publishes its name text block through a static field, and refreshes a
 * SelectedFamilyInfoControl's views when the handler fires.
 */
using System.Windows;
using System.Windows.Controls;

namespace FamilyThumbnail.UI.ImageCreation.View.Controls
{
    public partial class FamilyViewsSelector : UserControl
    {
        /// <summary>
        /// The static field holds the text block of the most recently constructed selector only.
        /// </summary>
        public static TextBlock TextBlockNameElement;
        public FamilyViewsSelector()
        {
            InitializeComponent();
            TextBlockNameElement = textBlockNameElement;
        }

        private void ViewsList_PropertyChanged(object obj, DependencyPropertyChangedEventArgs e)
        {
            if(obj is SelectedFamilyInfoControl selectedFamily)
            {
                selectedFamily.SetViews();
            }
        }
    }
}
