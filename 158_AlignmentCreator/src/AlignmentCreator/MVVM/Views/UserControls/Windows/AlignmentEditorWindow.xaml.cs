using System;
using System.Windows;
using System.Windows.Input;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using AlignmentCreator.Common.Data.Entities;
using AlignmentCreator.Common.Handers;
using AlignmentCreator.Common.Modes.DrawingMode.Management;
using AlignmentCreator.Common.States.AlignmentStates;
using AlignmentCreator.Common.UIController;
using AlignmentCreator.Commands.Alignment;
using AlignmentCreator.Others;
using System.Reflection;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using AlignmentCreator.Common.Data.Enums;
using MultiLan;
using Application = System.Windows.Application;
using Control = System.Windows.Controls.Control;
using Button = System.Windows.Controls.Button;
using TextBox = System.Windows.Controls.TextBox;
using TabControl = System.Windows.Controls.TabControl;
using AlignmentCreator.MVVM.Models.Alignment;

namespace AlignmentCreator.MVVM.Views.UserControls.Windows
{
    /// <summary>
    /// Interaction logic for AlignmentEditorWindow.xaml
    /// </summary>
    public partial class AlignmentEditorWindow
    {
        /// <summary>
        /// Revit document this editor works on; also used to locate the window against the Revit
        /// application.
        /// </summary>
        private readonly Document _doc;

        /// <summary>
        /// Read by OnClosing: while false, every close attempt is cancelled, including the
        /// title-bar close and Alt+F4.
        /// </summary>
        public bool AllowClosingWindow = true;


        /// <summary>
        /// The window is positioned over the Revit application window of the given document.
        /// </summary>
        public AlignmentEditorWindow(Document doc)
        {
            _doc = doc;
            InitializeComponent();

            Title = Localizer.GetLocalizedText("Alignment Editor");

            SetIcon();
            WindowTools.SetStartupLocation(new UIDocument(doc).Application, this);
        }

        /// <summary>
        /// The configured icon takes priority; the embedded resource is the fallback, and any
        /// failure loading it leaves the window without an icon instead of throwing.
        /// </summary>
        private void SetIcon()
        {
            this.Icon = MultiLan.ResourceConfigurator.Icon;

            if (this.Icon == null)
            {
                try
                {
                    var assemblyNameString = Assembly.GetExecutingAssembly().GetName().Name;
                    this.Icon = new BitmapImage(new Uri($"pack://application:,,,/{assemblyNameString};component/{AlignmentCreator.Common.Data.Constants.IconName}"));
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Enables the window and allows closing it
        /// </summary>
        public void Enable()
        {
            // Both assignments must happen together so a re-enabled window can be closed again.
            try
            {
                AllowClosingWindow = true;
                this.IsEnabled = true;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Disables the window and forbids closing it
        /// </summary>
        public void Disable()
        {
            // Blocks input and closing together, so the user cannot close the editor while a Revit
            // request is still being handled.
            try
            {
                AllowClosingWindow = false;
                this.IsEnabled = false;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Handler for edit mode button content.
        /// </summary>
        /// <param name="sender"> Sender of request. </param>
        /// <param name="e"> Event arguments. </param>
        private void EditModeButton_OnClick(object sender, RoutedEventArgs e)
        {
            // The mode is set before raising the handler, because the handler reads ActiveMode
            // when it runs.
            UIControlHandler.ActiveMode = UIAlignmentModes.EditMode;
            AlignmentSetup.SetExternalEventRequest(UIControlHandler.Instance.Raise());
            // false here and true on close; the current selection is cleared when switching modes.
            WindowTools.CancelSelection(false);
        }

        /// <summary>
        /// Handler for draw mode button content.
        /// </summary>
        /// <param name="sender"> Sender of request. </param>
        /// <param name="e"> Event arguments. </param>
        private void DrawModeButton_OnClick(object sender, RoutedEventArgs e)
        {
            UIControlHandler.ActiveMode = UIAlignmentModes.DrawingMode;
            AlignmentSetup.SetExternalEventRequest(UIControlHandler.Instance.Raise());
            WindowTools.CancelSelection(false);
        }

        /// <summary>
        /// Handler for cross sections mode button content.
        /// </summary>
        /// <param name="sender"> Sender of request. </param>
        /// <param name="e"> Event arguments. </param>
        private void CrossSectionsModeButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Unlike the edit and draw buttons, this one leaves the current selection in place.
            UIControlHandler.ActiveMode = UIAlignmentModes.CrossSectionsMode;
            AlignmentSetup.SetExternalEventRequest(UIControlHandler.Instance.Raise());
        }

        /// <summary>
        /// Handler for the check box state change.
        /// </summary>
        /// <param name="sender"> Sender of request. </param>
        /// <param name="e"> Event arguments. </param>
        private void OnCheckedChange(object sender, RoutedEventArgs e)
        {
            // IsChecked.Value is safe only because this checkbox is not three-state; a null state
            // would throw here.
            AlignmentFlags.HideAlignmentGeometry = drawCheckBox.IsChecked.Value;
            // ActiveState may be null when no alignment is loaded; the null is passed on to the
            // update as it is.
            AlignmentFlags.UpdateAlignmentGeomtetryHiddenParameter(_doc, AlignmentStatesManager.ActiveState?.EnvAlignment, true);
        }

        /// <summary>
        /// Handler for Cancel button content.
        /// </summary>
        /// <param name="sender"> Sender of request. </param>
        /// <param name="e"> Event arguments. </param>
        private void CloseWindowCancel(object sender, RoutedEventArgs e)
        {
            // The user is asked only when the active state differs from the initial one; answering
            // No keeps the editor open.
            if (ValidateIsActiveAlignment() is false)
                return;

            WindowTools.CancelSelection(true);
            // Set before Close so that OnClosing does not cancel the close.
            AllowClosingWindow = true;
            Close();
            // The flag must be set before the rollback handler is raised, because that handler
            // reads it. false means the changes are discarded.
            FinishExternalEventHander.IsFinish = false;
            AlignmentSetup.SetExternalEventRequest(RollbackTransactionsHandler.Instance.Raise());
        }

        /// <summary>
        /// Handler for Finish button content.
        /// </summary>
        /// <param name="sender"> Sender of request. </param>
        /// <param name="e"> Event arguments. </param>
        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            WindowTools.CancelSelection(true);
            AllowClosingWindow = true;
            Close();
            // true means the same handler keeps the changes instead of rolling them back.
            FinishExternalEventHander.IsFinish = true;
            AlignmentSetup.SetExternalEventRequest(RollbackTransactionsHandler.Instance.Raise());
        }

        /// <summary>
        /// The method for the Window movement.
        /// </summary>
        /// <param name="sender"> Sender of request. </param>
        /// <param name="e"> Event arguments. </param>
        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only the left button drags the borderless-style window; other buttons are ignored.
            if (e.ChangedButton.Equals(MouseButton.Left))
                DragMove();
        }

        /// <summary>
        /// Window closing handler.
        /// </summary>
        /// <param name="sender"> Sender of request. </param>
        /// <param name="e"> Event arguments. </param>
        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!AllowClosingWindow)
            {
                e.Cancel = true;
            }
            else
            {
                // Drawing mode is switched off so it stops reacting to input after the window is
                // gone.
                if (UIControlHandler.ActiveMode.Equals(UIAlignmentModes.DrawingMode))
                {
                    DrawingMode.IsEnabled = false;
                }

                // Lets the mode handler know the editor is shutting down.
                UIControlHandler.IsClosing = true;
                WindowTools.CancelSelection(true);
            }
        }

        /// <summary>
        /// Window deactivation handler.
        /// </summary>
        /// <param name="sender"> Sender of request. </param>
        /// <param name="e"> Event arguments. </param>
        private void OnLostFocus(object sender, EventArgs e)
        {
            // Focus goes back to Revit whenever the window is deactivated or the pointer leaves
            // it, so Revit keeps receiving view input.
            WindowTools.SetFocusToRevit();
        }

        /// <summary>
        /// Mouse leave handler.
        /// </summary>
        /// <param name="sender"> Sender of request. </param>
        /// <param name="e"> Event arguments. </param>
        private void OnLeave(object sender, MouseEventArgs e)
        {
            WindowTools.SetFocusToRevit();
        }

        /// <summary>
        /// Returns true when closing may go ahead: when there is no state to compare, or when the
        /// active state has the same Guid as the initial one.
        /// </summary>
        private bool ValidateIsActiveAlignment()
        {
            if (AlignmentStatesManager.InitialState == null || AlignmentStatesManager.ActiveState == null)
                return true;

            if (AlignmentStatesManager.InitialState.Guid.Equals(AlignmentStatesManager.ActiveState.Guid))
                return true;

            var result = new TaskDialog(Localizer.GetLocalizedText("Alignment Creator"))
            {
                TitleAutoPrefix = false,
                AllowCancellation = false,
                MainContent = Localizer.GetLocalizedText("Были внесены изменения. Вы уверены, что хотите закрыть окно редактора?"),
                MainIcon = TaskDialogIcon.TaskDialogIconWarning,
                CommonButtons = TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No,
                DefaultButton = TaskDialogResult.Yes
            }.Show();

            // Cancellation is disabled, so the result is always Yes or No.
            return result.Equals(TaskDialogResult.Yes);
        }
    }
}
