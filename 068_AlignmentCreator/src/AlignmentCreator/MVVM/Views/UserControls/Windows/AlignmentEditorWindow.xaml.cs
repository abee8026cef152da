/*
 * Hosts the alignment editor's main window, which switches the editing mode, toggles the preview
 * and ends the session through Cancel or Finish. Each mode button stores the chosen mode in
 * UIControlHandler.ActiveMode and passes the handler's raised request to AlignmentSetup. Enable
 * and Disable toggle both input and the AllowClosingWindow flag, which Window_Closing checks
 * before it lets the window close. Cancel asks for confirmation when the active state differs from
 * the initial one. Both Cancel and Finish close the window first and then raise
 * RollbackTransactionsHandler, and they differ only in the value they give
 * FinishExternalEventHander.IsFinish.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Others;
using AlignmentCreator.Common.UIController;
using AlignmentCreator.Common.States.AlignmentStates;
using AlignmentCreator.Common.Modes.DrawingMode.Management;
using AlignmentCreator.Common.Handers;

namespace AlignmentCreator.MVVM.Views.UserControls.Windows
{
    public partial class AlignmentEditorWindow : Window
    {
        /// <summary>
        /// Gets or sets a value indicating whether window is allowed for closing.
        /// </summary>
        public bool AllowClosingWindow = true;

        /// <summary>
        /// Kept so the preview checkbox can redraw shapes in the same document the window was
        /// opened for.
        /// </summary>
        private Document document;

        /// <summary>
        /// Initializes a new instance of the <see cref="AlignmentEditorWindow"/> class.
        /// </summary>
        public AlignmentEditorWindow(Document doc)
        {
            this.document = doc;

            this.InitializeComponent();

            // The title and icon are set after InitializeComponent, so they override whatever the
            // markup declares.
            this.Title = LocalizationHelper.Translate("Ultimate Terrain Design 2026");
            SetWindowIcon();

            WindowTools.SetStartupLocation(new UIDocument(doc).Application, this);
        }

        /// <summary>
        /// Sets window icon.
        /// </summary>
        private void SetWindowIcon()
        {
            // Prefers the shared configured icon and falls back to the icon packed in this
            // assembly's resources; if loading that also fails, the window is left without an
            // icon.
            this.Icon = MultiLan.ResourceConfigurator.Icon;
            if (Icon == null)
                try
                {
                    string assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
                    Icon = new BitmapImage(new Uri("pack://application:,,,/" + assemblyName + ";component/Resources/Icon2026.ico"));
                }
                catch
                {
                }
        }

        /// <summary>
        /// Counterpart of Disable: restores input and lets the window close again.
        /// </summary>
        public void Enable()
        {
            try
            {
                AllowClosingWindow = true;
                this.IsEnabled = true;
            }
            catch { }
        }

        /// <summary>
        /// Blocks input and makes Window_Closing cancel any close request until Enable is called.
        /// </summary>
        public void Disable()
        {
            try
            {
                AllowClosingWindow = false;
                this.IsEnabled = false;
            }
            catch { }
        }

        private void OnEditModeSelected(object sender, RoutedEventArgs e)
        {
            UIControlHandler.ActiveMode = UIAlignmentModes.EditMode;
            AlignmentSetup.SetExternalEventRequest(UIControlHandler.Instance.Raise());
            WindowTools.CancelSelection(false);
        }
        
        private void OnDrawingModeSelected(object sender, RoutedEventArgs e)
        {
            UIControlHandler.ActiveMode = UIAlignmentModes.DrawingMode;
            AlignmentSetup.SetExternalEventRequest(UIControlHandler.Instance.Raise());
            WindowTools.CancelSelection(false);
        }

        /// <summary>
        /// Unlike the edit and drawing handlers, this one does not call CancelSelection after
        /// raising the request.
        /// </summary>
        private void OnCrossSectionsModeSelected(object sender, RoutedEventArgs e)
        {
            UIControlHandler.ActiveMode = UIAlignmentModes.CrossSectionsMode;
            AlignmentSetup.SetExternalEventRequest(UIControlHandler.Instance.Raise());
        }
        
        private void PreviewCheckBox_CheckedChanged(object sender, RoutedEventArgs e)
        {
            PreviewShapes.IsPreviewing = PreviewCheckBox.IsChecked.Value;
            // Passes null as the alignment when there is no active state; the final true argument
            // is passed in every call made from this window.
            PreviewShapes.Update(document, AlignmentStatesManager.ActiveState?.EnvAlignment, true);
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            // Cancel stops here if the user answers No in the discard dialog.
            if (!ConfirmDiscardChanges()) return;

            WindowTools.CancelSelection(true);
            // Set before Close so that Window_Closing does not cancel the close, even if Disable
            // ran earlier.
            AllowClosingWindow = true;
            this.Close();
            // IsFinish is set after Close, so Window_Closing has already run by the time the flag
            // changes; false marks the session as cancelled.
            FinishExternalEventHander.IsFinish = false;
            AlignmentSetup.SetExternalEventRequest(RollbackTransactionsHandler.Instance.Raise());
        }

        private void OnFinishClick(object sender, RoutedEventArgs e)
        {
            // No confirmation is asked here, unlike Cancel.
            WindowTools.CancelSelection(true);
            AllowClosingWindow = true;
            this.Close();
            // True marks the session as finished; the same rollback handler is raised as on
            // Cancel.
            FinishExternalEventHander.IsFinish = true;
            AlignmentSetup.SetExternalEventRequest(RollbackTransactionsHandler.Instance.Raise());
        }

        private void Window_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only the left button starts a drag, so other buttons on the window body do not move
            // it.
            if (e.ChangedButton.Equals(System.Windows.Input.MouseButton.Left))
                DragMove();
        }

        private void Window_Deactivated(object sender, EventArgs e) => WindowTools.SetFocusToRevit();

        private void Window_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e) => WindowTools.SetFocusToRevit();
        
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // AllowClosingWindow is false only between Disable and Enable, and then every close
            // attempt is refused.
            if (!AllowClosingWindow)
            {
                e.Cancel = true;
                return;
            }

            // Drawing mode is switched off only when it is the active mode at the moment of
            // closing.
            if (UIControlHandler.ActiveMode.Equals(UIAlignmentModes.DrawingMode))
                DrawingMode.IsEnabled = false;

            UIControlHandler.IsClosing = true;
            WindowTools.CancelSelection(true);
        }

        /// <summary>
        /// Returns true when there is nothing to lose: either state is missing, or both states
        /// share a Guid. Otherwise a Yes/No warning is shown with Yes as the default;
        /// AllowCancellation is false, so only the two buttons can close the dialog.
        /// </summary>
        private bool ConfirmDiscardChanges()
        {
            if (AlignmentStatesManager.InitialState == null || 
                AlignmentStatesManager.ActiveState == null)
                return true;
            if (AlignmentStatesManager.InitialState.Guid.Equals(AlignmentStatesManager.ActiveState.Guid))
                return true;
            var dialog = new TaskDialog(LocalizationHelper.Translate("Query"))
            {
                TitleAutoPrefix = false,
                AllowCancellation = false,
                MainContent = LocalizationHelper.Translate("Your recent changes will be reset.\n" +
                              "The alignment will return to its last saved state."),
                MainIcon = TaskDialogIcon.TaskDialogIconWarning,
                CommonButtons = TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No,
                DefaultButton = TaskDialogResult.Yes
            };

            var result = dialog.Show();
            return result.Equals(TaskDialogResult.Yes);
        }
    }
}
