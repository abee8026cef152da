/*
 * Backs the multi-selection filter panel, which shows the selected-element count and opens the
 * filter through the edit mode's controller.
 */
using AlignmentCreator.Others;
using Autodesk.Revit.DB;
using System.Windows;
using System.Windows.Controls;

namespace AlignmentCreator.MVVM.Views.UserControls.Panels.EditMode.MultiSelection
{
    /// <summary>
    /// Interaction logic for EditModeFilterPanel.xaml
    /// </summary>
    public partial class EditModeFilterPanel : UserControl
    {
        private Common.Modes.EditMode.Management.EditMode editMode;

        public EditModeFilterPanel(Common.Modes.EditMode.Management.EditMode editMode)
        {
            this.editMode = editMode;
            InitializeComponent();
        }

        private void OnFilterClicked(object sender, RoutedEventArgs e)
        {
            // A missing edit mode or controller yields null, which the check below treats as
            // false, so the selection is cancelled only when ShowFilter returns true.
            bool? toolsOpen = editMode?._controller?.ShowFilter();
            if (toolsOpen ?? false)
            {
                WindowTools.CancelSelection(false);
            }
        }

        public void SetSelectedElementsCount(int count)
        {
            txtSelectCount.Text = count.ToString();
        }
    }
}
