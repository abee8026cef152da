/*
 * Code-behind for the edit-mode toolbar panel, which turns button and menu clicks into edit
 * operations or mode switches. The add and remove menu items for vertex and control points set the
 * edit mode's Operation and call WindowTools.CancelSelection(true). Other buttons switch the
 * shared ActiveMode to drape or drawing mode, set interpolation, or call Flip on the edit mode.
 * The menu handlers and the mode-switch buttons do nothing unless ActiveMode is EditMode. The
 * Enable...Operation methods disable the main window and dim the menu button, and ResetOperation,
 * also called by the constructor, reverses that.
 */
using AlignmentCreator.Common.Modes.EditMode.Management;
using AlignmentCreator.Others;
using Autodesk.Revit.Exceptions;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using static AlignmentCreator.Common.UIController.UIControlHandler;
using AlignmentCreator.Common.Data.Enums;

namespace AlignmentCreator.MVVM.Views.UserControls.Panels
{
    /// <summary>
    /// Interaction logic for EditModePanel.xaml
    /// </summary>
    public partial class EditModePanel : UserControl
    {
        private Autodesk.Revit.DB.Document _doc;
        private Common.Modes.EditMode.Management.EditMode _editMode;
        internal AlignmentNameNotifier ViewModel;

        public EditModePanel(Autodesk.Revit.DB.Document doc, Common.Modes.EditMode.Management.EditMode editMode)
        {
            _doc = doc;
            _editMode = editMode;
            InitializeComponent();
            ViewModel = new AlignmentNameNotifier();
            DataContext = ViewModel;
            // Starts in the idle state, with the window enabled and the menu button at full
            // opacity.
            ResetOperation();
        }
        public void HideButtonContextMenus()
        {
            // Closes ContextMenuButton's context menu, but only when the button exists.
            if (ContextMenuButton is not null)
                ContextMenuButton.ContextMenu.IsOpen = false;
        }

        private void Cbtn_InsertVertex_Click(object sender, RoutedEventArgs e)
        {
            // Remove items are enabled only when user-placed vertex points or non-boundary control
            // points (the ones the removal pick accepts) exist, checked each time the menu opens.
            RemoveVertexPointMenuItem.IsEnabled = _editMode.GetEnvAlignment().Structure.UserVertexPoints.Any();
            RemoveControlPointMenuItem.IsEnabled = _editMode.GetEnvAlignment().Structure.ControlPoints.Where(p => !p.IsBoundary).Any();
            (sender as Button).ContextMenu.PlacementTarget = (sender as Button); // Параметр привязки (любая кнопка на форме)  
            (sender as Button).ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom; // Расположение контекст. меню относительно источника привязки (внизу)  
            (sender as Button).ContextMenu.IsOpen = true; // открываем контекст. меню 
        }

        private void mniAddVertex_Click(object sender, RoutedEventArgs e)
        {
            if (!ActiveMode.Equals(UIAlignmentModes.EditMode))
                return;

            _editMode.Operation = EditModeOperation.AddNewVertexPoint;
            WindowTools.CancelSelection(true);
        }

        private void mniRemoveVertex_Click(object sender, RoutedEventArgs e)
        {
            if (!ActiveMode.Equals(UIAlignmentModes.EditMode))
                return;

            // Repeats the menu's own enable check, so a click when there are no user-placed vertex
            // points does nothing.
            if (!_editMode.GetEnvAlignment().Structure.UserVertexPoints.Any())
                return;

            _editMode.Operation = EditModeOperation.RemoveVertexPoint;
            WindowTools.CancelSelection(true);
        }

        private void mniAddControlPoint_Click(object sender, RoutedEventArgs e)
        {
            if (!ActiveMode.Equals(UIAlignmentModes.EditMode))
                return;

            _editMode.Operation = EditModeOperation.AddNewControlPoint;
            WindowTools.CancelSelection(true);
        }

        private void mniRemoveControlPoint_Click(object sender, RoutedEventArgs e)
        {
            if (!ActiveMode.Equals(UIAlignmentModes.EditMode))
                return;

            _editMode.Operation = EditModeOperation.RemoveControlPoint;
            WindowTools.CancelSelection(true);

        }

        private void Cbtn_ForgeAndOrGap_Click(object sender, RoutedEventArgs e)
        {
            if (!ActiveMode.Equals(UIAlignmentModes.EditMode))
                return;

            // Switching the shared ActiveMode to drape mode leaves edit mode, so the edit-only
            // handlers stop reacting until it is set back.
            ActiveMode = UIAlignmentModes.DrapeMode;

            WindowTools.CancelSelection(true);
        }

        private void Cbtn_Interpolate_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the menu handlers, this sets the interpolation operation without checking
            // ActiveMode.
            _editMode.Operation = EditModeOperation.Interpolate;
            WindowTools.CancelSelection(true);
        }

        private void Cbtn_Flip_Click(object sender, RoutedEventArgs e)
        {
            // The null-conditional call means nothing happens when there is no edit mode.
            _editMode?.Flip();
        }

        private void Cbtn_InsertVertex_MouseLeave(object sender, MouseEventArgs e)
        {

        }

        /// <summary>
        /// All four add and remove operations put the UI in the same busy state: the main window,
        /// if there is one, is disabled and the menu button is dimmed to half opacity until
        /// ResetOperation.
        /// </summary>
        public void EnableAddVertexPointOperation()
        {
            AlignmentCreator.Common.UIController.UIControlHandler.Window?.Disable();
            ContextMenuButton.Opacity = 0.5;
        }

        public void EnableRemoveVertexPointOperation()
        {
            AlignmentCreator.Common.UIController.UIControlHandler.Window?.Disable();
            ContextMenuButton.Opacity = 0.5;
        }

        public void EnableAddControlPointOperation()
        {
            AlignmentCreator.Common.UIController.UIControlHandler.Window?.Disable();
            ContextMenuButton.Opacity = 0.5;
        }

        public void EnableRemoveControlPointOperation()
        {
            AlignmentCreator.Common.UIController.UIControlHandler.Window?.Disable();
            ContextMenuButton.Opacity = 0.5;
        }

        public void ResetOperation()
        {
            // Re-enables the window and restores full opacity, undoing any Enable...Operation
            // call.
            AlignmentCreator.Common.UIController.UIControlHandler.Window?.Enable();
            ContextMenuButton.Opacity = 1;
        }
       
        private void Cbtn_CreateLiveTrajectory_Click(object sender, RoutedEventArgs e)
        {
            if (!ActiveMode.Equals(UIAlignmentModes.EditMode))
                return;

            // Leaves edit mode for drawing mode.
            ActiveMode = UIAlignmentModes.DrawingMode;
            WindowTools.CancelSelection(true);
        }
    }
}
