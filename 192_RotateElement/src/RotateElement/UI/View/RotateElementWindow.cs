using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.UI;
using RotateElement.Properties;
using RotateElement.UI.Controls;
using ComboBox = System.Windows.Controls.ComboBox; // the host's Autodesk.Revit.UI has a ComboBox and a TextBox too
using TextBox = System.Windows.Controls.TextBox;

namespace RotateElement.UI.View
{
    /// <summary>
    /// The rotation window: the angle (or a random one up to a maximum), the point to turn about, the count of picked
    /// elements, undo and redo, and Apply, Finish and Cancel. Its buttons set the handler's next step and end the
    /// current pick so that the handler takes it; opening it starts the picking.
    /// </summary>
    public class RotateElementWindow : Window
    {
        /// <summary>The rotation angle, in the document's angle units.</summary>
        internal TextBox hh;

        /// <summary>The point to turn about (insertion point, geometry centre).</summary>
        internal ComboBox hi;

        internal UndoRedo hl;

        private readonly UIApplication uiApplication;

        private readonly TextBlock countText = new TextBlock();

        private readonly CheckBox randomBox = new CheckBox();

        private readonly TextBox maximumBox = new TextBox { Text = "1", Width = 80 };

        private readonly Button applyButton = new Button { MinWidth = 80, IsEnabled = false };

        public RotateElementWindow(UIApplication uiApp)
        {
            uiApplication = uiApp;
            hh = new TextBox { Width = 80 };
            hi = new ComboBox { Width = 140 };
            hl = new UndoRedo();
            Title = Localizer.Translate(nameof(lang.titleRotateElement));
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            randomBox.Content = Localizer.Translate(nameof(lang.tbRandomRotation));
            applyButton.Content = Localizer.Translate(nameof(lang.buttonContentApply));
            var finishButton = new Button { MinWidth = 80, Content = Localizer.Translate(nameof(lang.buttonContentFinish)) };
            var cancelButton = new Button { MinWidth = 80, Content = Localizer.Translate(nameof(lang.buttonContentCancel)) };
            applyButton.Click += (sender, e) => Request(RotationAction.Rotate);
            finishButton.Click += (sender, e) => Request(RotationAction.Accept);
            cancelButton.Click += (sender, e) => Request(RotationAction.Reject);
            hi.SelectionChanged += (sender, e) => { if (ViewModel != null) ViewModel.RotationBaseMode = hi.SelectedIndex; };
            randomBox.Click += (sender, e) => { if (ViewModel != null) ViewModel.IsRandomRotation = randomBox.IsChecked == true; };
            DataContextChanged += (sender, e) => { if (ViewModel != null) ViewModel.PropertyChanged += OnViewModelChanged; };
            Closing += OnClosing;

            var panel = new StackPanel { Margin = new Thickness(8) };
            panel.Children.Add(Row(nameof(lang.tbItemsSelected), countText));
            panel.Children.Add(Row(nameof(lang.tbRotationAngle), hh));
            panel.Children.Add(randomBox);
            panel.Children.Add(Row(nameof(lang.tbMaximumAngle), maximumBox));
            panel.Children.Add(Row(nameof(lang.tbRotationBase), hi));
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 8, 0, 0) };
            buttons.Children.Add(hl);
            buttons.Children.Add(applyButton);
            buttons.Children.Add(finishButton);
            buttons.Children.Add(cancelButton);
            panel.Children.Add(buttons);
            Content = panel;

            WindowNative.PositionWindowNearRevit(uiApp, this, true);
            // The command reset the handler to CloseTab; the session starts with picking.
            RotateElementHandler.CurrentStep = RotationAction.Pick;
        }

        private RotateElementViewModel ViewModel => DataContext as RotateElementViewModel;

        private static StackPanel Row(string label, UIElement control)
        {
            var row = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 2, 0, 2) };
            row.Children.Add(new TextBlock { Text = Localizer.Translate(label), Width = 140 });
            row.Children.Add(control);
            return row;
        }

        private void OnViewModelChanged(object sender, PropertyChangedEventArgs e)
        {
            countText.Text = ViewModel.CountTargetElements.ToString();
            applyButton.IsEnabled = ViewModel.IsApplyButtonEnabled;
        }

        /// <summary>
        /// Hands the typed values to the view model, sets the handler's next step and ends the pick in progress.
        /// </summary>
        private void Request(RotationAction action)
        {
            if (action == RotationAction.Rotate && ViewModel != null)
            {
                var document = uiApplication.ActiveUIDocument.Document;
                double angle = 0.0;
                if (new clOldConnector(document).TryParse(hh.Text, document.GetUnits(), InternalUnitType.Angle, ref angle))
                    ViewModel.RotationAngle = angle;
                if (int.TryParse(maximumBox.Text, out int maximum))
                    ViewModel.MaximumAngle = maximum;
            }
            RotateElementHandler.CurrentStep = action;
            WindowNative.ToggleWindow();
        }

        /// <summary>
        /// Closing the window any other way than Finish or Cancel rejects the session; the position is kept for the
        /// next one.
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            WindowNative.SavedLeft = (int)Left;
            WindowNative.SavedTop = (int)Top;
            if (RotateElementHandler.CurrentStep != RotationAction.Accept && RotateElementHandler.CurrentStep != RotationAction.Reject)
            {
                RotateElementHandler.CurrentStep = RotationAction.Reject;
                WindowNative.ToggleWindow();
            }
        }
    }
}
