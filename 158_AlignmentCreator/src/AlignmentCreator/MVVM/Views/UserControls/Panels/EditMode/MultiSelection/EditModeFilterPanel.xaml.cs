/*
 * Shows how many elements are selected in edit mode and opens the edit-mode controller's filter.
 * The selection is cancelled only when the filter reports a change.
 */
using AlignmentCreator.Common.Modes.EditMode.Management;
using AlignmentCreator.Others;

namespace AlignmentCreator.MVVM.Views.UserControls.Panels.EditMode.MultiSelection;

public partial class EditModeFilterPanel : UserControl
{
    private readonly Common.Modes.EditMode.Management.EditMode editMode;
    
    public EditModeFilterPanel(Common.Modes.EditMode.Management.EditMode editMode)
    {
        this.editMode = editMode;
        InitializeComponent();
    }

    private void ShowFilterButtonOnClick(object sender, RoutedEventArgs e)
    {
        // A null edit mode or controller gives false, so nothing is cancelled.
        bool selectionChanged = editMode?._controller?.ShowFilter() ?? false;

        // If any selection change, cancel.
        if (selectionChanged)
            WindowTools.CancelSelection(ignoreChanges: false);
    }

    public void SetSelectedElementsCount(int count) => SelectedElementsTextBlock.Text = count.ToString();
}
