using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.Modes.EditMode.Data.Alignment;
using AlignmentCreator.Common.Modes.EditMode.Data.Profile;
using AlignmentCreator.Common.Modes.EditMode.Data.Trajectory;
using AlignmentCreator.Common.Modes.EditMode.Management;
using AlignmentCreator.Common.UIController;
using AlignmentCreator.MVVM.Views.WPF.Alert;
using AlignmentCreator.Others;
using Autodesk.Revit.DB;
using Clipper2Lib;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WindowTools = AlignmentCreator.Others.WindowTools;

namespace AlignmentCreator.MVVM.Views.UserControls.Panels
{
    /// <summary>
    /// Interaction logic for EditModePanel.xaml
    /// </summary>
    public partial class EditModePanel : UserControl
    {
        private Document _document;
        private Common.Modes.EditMode.Management.EditMode _editMode;
        internal NotifyingViewModel ViewModel;
        public EditModePanel(Document doc, Common.Modes.EditMode.Management.EditMode editMode)
        {
            _document = doc;
            _editMode = editMode;

            InitializeComponent();
            ViewModel = new NotifyingViewModel();
            this.DataContext = ViewModel;

            // Starts with the window enabled and the context menu button at full opacity.
            ResetOperation();
        }

        /// <summary>
        /// Hide context menus from ribbon buttons
        /// </summary>
        public void HideButtonContextMenus()
        {
            if (ContextMenuButton != null)
            {
                // Closing an already closed menu has no effect, so this is called whenever the
                // menus should be hidden.
                ContextMenuButton.ContextMenu.IsOpen = false;
            }
        }

        /// <summary>
        /// Event handler for the click event of the vertex point menu button.
        /// </summary>
        /// <param name="a">The object that triggered the event.</param>
        /// <param name="b">The event arguments.</param>
        private void VertexPointMenu_Click_EventHandler(object a, RoutedEventArgs b)
        {
            // Removal entries are enabled only when user-defined items exist, checked again each
            // time the menu opens.
            RemoveVertexPointMenuItem.IsEnabled = CollectionUtilities.AnyItems(_editMode.GetEnvAlignment().Structure.UserVertexPoints);
            RemoveControlPointMenuItem.IsEnabled = _editMode.GetEnvAlignment().Structure.ControlPoints.Where(cp => cp.UserDefined == true).Any();

            Button button = a as Button;
            // The menu is opened in code and placed below the button, so a left click shows it.
            button.ContextMenu.PlacementTarget = button;
            button.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            button.ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// Event handler for the AddPVIButton_Click event.
        /// </summary>
        /// <param name="a">The object that triggered the event.</param>
        /// <param name="b">The event arguments.</param>
        private void AddPVIButton_Click_EventHandler(object a, RoutedEventArgs b)
        {
            if (!UIControlHandler.ActiveMode.Equals(UIAlignmentModes.EditMode)) return;

            _editMode.Operation = Common.Data.Enums.EditModeOperation.AddNewVertexPoint;
            WindowTools.CancelSelection(true);
        }

        /// <summary>
        /// Event handler for the click event of the RemovePVIButton. It sets the operation to RemoveVertexPoint.
        /// </summary>
        /// <param name="a">The object that triggered the event.</param>
        /// <param name="b">The event arguments.</param>
        private void RemovePVIButton_Click_EventHandler(object a, RoutedEventArgs b)
        {
            if (!UIControlHandler.ActiveMode.Equals(UIAlignmentModes.EditMode)) return;

            // Guards against starting a removal when there is no user vertex point, even if the
            // menu item state is stale.
            if (!CollectionUtilities.AnyItems(_editMode.GetEnvAlignment().Structure.UserVertexPoints))
            { return; } //If there is no VPIs on the alignment cancel attempt

            _editMode.Operation = Common.Data.Enums.EditModeOperation.RemoveVertexPoint;
            WindowTools.CancelSelection(true);
        }

        /// <summary>
        /// Event handler for the click event of the AddPCButton. It sets the operation to AddNewControlPoint.
        /// </summary>
        /// <param name="a">The object that triggered the event.</param>
        /// <param name="b">The event arguments.</param>
        private void AddPCButton_Click_EventHandler(object a, RoutedEventArgs b)
        {
            if (!UIControlHandler.ActiveMode.Equals(UIAlignmentModes.EditMode)) return;

            _editMode.Operation = Common.Data.Enums.EditModeOperation.AddNewControlPoint;
            WindowTools.CancelSelection(true);
        }

        /// <summary>
        /// Event handler for the click event of the RemovePCButton. It sets the operation to RemoveControlPoint.
        /// </summary>
        /// <param name="a">The object that triggered the event.</param>
        /// <param name="b">The event arguments.</param>
        private void RemovePCButton_Click_EventHandler(object a, RoutedEventArgs b)
        {
            // No user-defined control point check is made here; the menu item state is the only
            // guard.
            if (!UIControlHandler.ActiveMode.Equals(UIAlignmentModes.EditMode)) return;

            _editMode.Operation = Common.Data.Enums.EditModeOperation.RemoveControlPoint;
            WindowTools.CancelSelection(true);
        }
        private void btn_Drape_Click(object sender, RoutedEventArgs e)
        {
            // Mode switches are only allowed from edit mode.
            if (!UIControlHandler.ActiveMode.Equals(UIAlignmentModes.EditMode)) return;

            // Switch UI to Drape mode
            UIControlHandler.ActiveMode = Common.Data.Enums.UIAlignmentModes.DrapeMode;

            // Clears the selection after switching so the new mode starts without the previous
            // pick.
            WindowTools.CancelSelection(true);
        }

        /// <summary>
        /// Sets PI visualisation as ADD NEW PI
        /// </summary>
        /// input parameters : none
        /// output parameters : none
        /// exceptions : none
        public void EnableAddVertexPointOperation()
        {
            // All four Enable methods do the same thing: they disable the window and dim the menu
            // button while a point operation is pending. ResetOperation undoes this.
            UIControlHandler.Window?.Disable();
            ContextMenuButton.Opacity = 0.5;
        }

        /// <summary>
        /// Sets PI visualisation as REMOVE PI
        /// </summary>
        /// input parameters : none
        /// output parameters : none
        /// exceptions : none
        public void EnableRemoveVertexPointOperation()
        {
            UIControlHandler.Window?.Disable();
            ContextMenuButton.Opacity = 0.5;
        }

        /// <summary>
        /// Sets PC visualisation as ADD NEW PC
        /// </summary>
        /// input parameters : none
        /// output parameters : none
        /// exceptions : none
        public void EnableAddControlPointOperation()
        {
            UIControlHandler.Window?.Disable();
            ContextMenuButton.Opacity = 0.5;
        }

        /// <summary>
        /// Sets PC visualisation as REMOVE PC
        /// </summary>
        /// input parameters : none
        /// output parameters : none
        /// exceptions : none
        public void EnableRemoveControlPointOperation()
        {
            UIControlHandler.Window?.Disable();
            ContextMenuButton.Opacity = 0.5;
        }

        public void ResetOperation()
        {
            // Window may be null, and the null-conditional calls skip it; the opacity is still
            // reset.
            UIControlHandler.Window?.Enable();
            ContextMenuButton.Opacity = 1;
        }

        /// <summary>
        /// Event handler for the click event of the Interpolate button. It sets the current operation of the edit mode to Interpolate and cancels any ongoing selection.
        /// </summary>
        /// <param name="a">The object that triggered the event.</param>
        /// <param name="b">The event arguments.</param>
        private void Interpolate_Click(object a, RoutedEventArgs b)
        {
            // Unlike the other operation handlers, this one has no edit-mode check.
            _editMode.Operation = Common.Data.Enums.EditModeOperation.Interpolate;
            WindowTools.CancelSelection(true);
        }

        /// <summary>
        /// Handles the click event of the Flip button.
        /// </summary>
        /// <param name="a">The object that triggered the event.</param>
        /// <param name="b">The event arguments.</param>
        private void FlipButton_Click(object a, RoutedEventArgs b)
        {
            // The null-conditional skips Flip when no edit mode was passed to the constructor.
            _editMode?.Flip();
        }

        /// <summary>
        /// Handles the MouseLeave event of the user control.
        /// </summary>
        /// input parameters : object a, System.Windows.Input.MouseEventArgs b
        /// output parameters : none
        /// exceptions : none
        private void MouseLeave_EventHandler(object a, System.Windows.Input.MouseEventArgs b)
        {
        }

        /// <summary>
        /// Handles click event and sets active mode to Drawing Mode
        /// </summary>
        /// input parameters : object a, RoutedEventArgs b
        /// output parameters : none
        /// exceptions : none
        private void btn_DrawingMode_Click(object a, RoutedEventArgs b)
        {
            if (!UIControlHandler.ActiveMode.Equals(UIAlignmentModes.EditMode)) return;

            // Switch UI to drawing mode
            UIControlHandler.ActiveMode = UIAlignmentModes.DrawingMode;

            WindowTools.CancelSelection(true);
        }
    }
}
