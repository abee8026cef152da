/*
 * Code-behind for a WPF window created with the Revit UIApplication: it loads a localized title
 * and an icon, then hands positioning to WindowNative. Whether the window may close is held in
 * AllowClosingWindow, which Disable clears and Enable restores. Window_Closing cancels any close
 * while that flag is false; otherwise it sets the static WindowEventHandler.IsPending flag and
 * sends Escape through WindowNative. The two button handlers set WindowEventHandler.IsCancelled,
 * allow closing and close. The remaining handlers keep numeric text boxes in range while typing
 * and when focus leaves.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using EnvironmentTextBox;
using MultiLan;
using System.Text.RegularExpressions;
using LineScatterIoC.Properties;
using LineScatterIoC.Others;
using TextBox = System.Windows.Controls.TextBox; // a WPF text box, not the ribbon's Autodesk.Revit.UI.TextBox

namespace LineScatterIoC.Entities.RevitWindowNS.MVVM.View
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Win32 style index and the maximize and minimize style bits that UnpinWindow clears
        /// through WindowNative's GetWindowLong and SetWindowLong.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_MAXIMIZEBOX = 0x10000;
        private const int WS_MINIMIZEBOX = 0x20000;

        /// <summary>
        /// Disable sets this false so closes are cancelled; Enable and both button handlers set it
        /// true.
        /// </summary>
        public bool AllowClosingWindow = true;

        public MainWindow(UIApplication uiapp)
        {
            // Reading this static field runs EnvTextBox's static initialization, so that happens
            // before InitializeComponent loads the window's markup.
            _ = EnvTextBox.UnitTypeProperty;
            InitializeComponent();
             Title = Localizer.Translate("titleLineScatter");

            SetWindowIcon();
            WindowNative.PositionWindow(uiapp, this);
        }


        private void SetWindowIcon()
        {
            // Prefers the shared icon; when it is null, builds a pack URI to Resources/favicon.ico
            // in the executing assembly, and any failure there leaves the window without an icon.
            Icon = ResourceConfigurator.Icon;

            if (Icon == null)
            {
                try
                {
                    var executing = Assembly.GetExecutingAssembly();
                    var assemblyName = executing.GetName().Name;

                    var iconUri = new Uri("pack://application:,,,/" + assemblyName + ";component/Resources/favicon.ico");

                    Icon = new BitmapImage(iconUri);
                }
                catch
                { }
            }
        }


        private void Window_Closing(object sender, CancelEventArgs e)
        {

            if (!AllowClosingWindow)
            {
                e.Cancel = true;
                return;
            }

            WindowEventHandler.IsPending = true;
            WindowNative.SendEscapeKey(true);
        }


        private void ToolTip_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            WindowNative.RestoreRevitFocus();
        }

        private void UnpinWindow(object sender, RoutedEventArgs e)
        {
            // Clears the maximize and minimize bits and keeps every other bit, so a style with
            // 0x30000 set ends with both bits at 0. The handle is IntPtr.Zero until the native
            // window exists.
            IntPtr WindowHandle = new WindowInteropHelper(this).Handle;

            int currentStyle = WindowNative.GetWindowLong(WindowHandle, GWL_STYLE);

            currentStyle = currentStyle & ~WS_MAXIMIZEBOX;
            currentStyle = currentStyle & ~WS_MINIMIZEBOX;

            WindowNative.SetWindowLong(WindowHandle, GWL_STYLE, currentStyle);
        }


        /// <summary>
        /// Reverses Disable: closing is allowed again and the window accepts input.
        /// </summary>
        public void Enable()
        {
            try
            {
                AllowClosingWindow = true;
                IsEnabled = true;
            }
            catch 
            {
            }
        }

        /// <summary>
        /// Blocks closing and disables input on the window and every control inside it.
        /// </summary>
        public void Disable()
        {
            try
            {
                AllowClosingWindow = false;
                IsEnabled = false;
            }
            catch
            {
            }
        }


        #region Buttons

        private void ButtonReturn_OnClick(object sender, RoutedEventArgs e)
        {
            // The flag is set before Escape is sent and Close is called. AllowClosingWindow is
            // already true when Close raises Closing, so the close is not cancelled.
            WindowEventHandler.IsCancelled = false;

            WindowNative.SendEscapeKey(true);
            AllowClosingWindow = true;
            Close();
        }

        private void ButtonOk_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                _ = (ScatterViewModel)DataContext;
            }
            catch (Exception)
            {
                
            }

            // Same sequence as ButtonReturn_OnClick, but IsCancelled is set to true.
            WindowEventHandler.IsCancelled = true;
            WindowNative.SendEscapeKey(true);
            AllowClosingWindow = true;
            Close();
        }

        #endregion



        #region Restricting text box input

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Rejects any input containing a non-digit, so "5" passes while "-" or "5a" is
            // blocked; signs and separators cannot be typed.
            e.Handled = Regex.IsMatch(e.Text, "[^0-9]+");
        }

        /// <summary>
        /// Keeps the value within 0 to 6 while typing: "7", "12" or text that does not parse
        /// becomes "0". Empty text is left alone so the box can be cleared. Writing "0" raises
        /// TextChanged again, but 0 is in range, so it stops there.
        /// </summary>
        private void Flipped_TextChanged(object sender, TextChangedEventArgs e)
        {
            var textBox = sender as TextBox;

            if (string.IsNullOrWhiteSpace(textBox.Text))
                return;

            int number;
            bool result = int.TryParse(((TextBox)sender).Text, out number);
            if (result)
            {
                if (number < 0 || number > 6)
                {
                    textBox.Text = "0";
                }
            }
            else
            {
                textBox.Text = "0";
            }

        }
        /// <summary>
        /// Same range check when focus leaves, except that empty text also becomes "0" because it
        /// does not parse.
        /// </summary>
        private void Flipped_PreviewLost(object sender, RoutedEventArgs e)
        {
            var textBox = sender as TextBox;

            int number;
            bool result = int.TryParse(((TextBox)sender).Text, out number);
            if (result)
            {
                if (number < 0 || number > 6)
                {
                    textBox.Text = "0";
                }
            }
            else
            {
                textBox.Text = "0";
            }
        }

        private void EverySecondText_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // char.IsDigit also accepts non-ASCII decimal digits; int.TryParse rejects such text,
            // so it becomes "1" when focus leaves.
            e.Handled = !e.Text.All(char.IsDigit);
        }

        /// <summary>
        /// Requires a positive whole number: empty, unparsable, zero or a value too large for int,
        /// such as "99999999999", becomes "1".
        /// </summary>
        private void EverySecondText_PreviewLost(object sender, RoutedEventArgs e)
        {
            var textBox = (TextBox)sender;
            if (!string.IsNullOrWhiteSpace(textBox.Text))
            {
                int val;
                if (!int.TryParse(textBox.Text, out val) || val <= 0)
                    textBox.Text = "1";
            }
            else textBox.Text = "1";

        }

        #endregion



    }

}
