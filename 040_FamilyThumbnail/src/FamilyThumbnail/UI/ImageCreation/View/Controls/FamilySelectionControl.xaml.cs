/*
 * Code-behind that loads the control's XAML; the tree list's selection-changed handler has an
 * empty body, so selection changes run no code here.
 */
using System.Windows;
using System.Windows.Controls;

namespace FamilyThumbnail.UI.ImageCreation.View.Controls
{
    /// <summary>
    /// Interaction logic for FamilySelectionControl.xaml
    /// </summary>
    public partial class FamilySelectionControl : UserControl
    {
        public FamilySelectionControl()
        {
            InitializeComponent();
        }

        private void TreeList_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {

        }
    }
}
