/*
 * Code-behind for the selection-mode panel, which holds the SelectionMode it was built with. Its
 * edit button switches the active UI mode to edit mode, raises the UI control handler so the
 * switch takes effect, and cancels the current selection.
 */
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.Modes.SelectionMode;
using AlignmentCreator.Common.UIController;
using System.Windows;
using System.Windows.Controls;

namespace AlignmentCreator.MVVM.Views.UserControls.Panels
{
    /// <summary>
    /// Логика взаимодействия для SelectionModePanel.xaml
    /// </summary>
    public partial class SelectionModePanel : UserControl
    {
		Common.Modes.SelectionMode.SelectionMode _selectionMode;
		public SelectionModePanel(Common.Modes.SelectionMode.SelectionMode selectionMode)
		{
			_selectionMode = selectionMode;
			InitializeComponent();
		}

		private void editModeButton_Click(object sender, RoutedEventArgs e)
		{
			// The mode is set before Raise so the handler acts on the new mode.
			UIControlHandler.ActiveMode = UIAlignmentModes.EditMode;
			UIControlHandler.Instance.Raise();
			Others.WindowTools.CancelSelection(true);
		}

		private void settingsButton_Click(object sender, RoutedEventArgs e)
		{
		}
	}
}
