/*
 * Code-behind for the WPF window that is created with the Revit UIApplication. It sets the window
 * title from ResourceStrings and loads an icon, falling back to an icon packed into the running
 * assembly. The public AllowClosingWindow field gates closing: Disable clears it, while Enable, OK
 * and Cancel set it again. On Loaded, the minimize and maximize buttons are removed from the
 * native window style. The text-input handlers keep one group of numeric boxes at positive
 * integers and another within 0 to 6.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using CheckMulti;
using Microsoft.Practices.Unity;
using MultiLan;
using Window = System.Windows.Window;

namespace LineScatterIoC.Entities.RevitWindowNS.MVVM.View;

public partial class MainWindow {
    /// <summary>
    /// Standard Win32 values: -16 is the style index read and written by
    /// GetWindowLong/SetWindowLong, and the other two are the maximize-box and minimize-box style
    /// bits.
    /// </summary>
    private const int GWL_STYLE = -16;
    private const int WS_MAXIMIZEBOX = 0x10000;
    private const int WS_MINIMIZEBOX = 0x20000;

    /// <summary>
    /// Window_Closing reads this field, so it must be true before Close() is called, or the close
    /// is cancelled.
    /// </summary>
    public bool AllowClosingWindow = true;

    public MainWindow(UIApplication uiapp) {
        // Reading this static field makes the runtime initialize the EnvTextBox type before
        // InitializeComponent loads the XAML.
        _ = EnvironmentTextBox.EnvTextBox.UnitTypeProperty;
        InitializeComponent();
        Title = ResourceStrings.th("titleLineScatter");
        LoadIcon();

        NativeWindowMethods.zg(uiapp, this);
    }

    private void LoadIcon() {
        Icon = (System.Windows.Media.ImageSource)ResourceConfigurator.Icon;
        // The embedded-icon fallback runs only when the configured icon is null. Any failure while
        // building it is ignored, and the window keeps no icon.
        if (Icon is null) {
            try {
                string cultureName = Assembly.GetExecutingAssembly().GetName().Name;
                Icon = new System.Windows.Media.Imaging.BitmapImage
                    (new Uri($"pack://application:,,,/{cultureName};component/{cultureName}.ico"));
            } catch { }
        }
    }

    /// <summary>
    /// Блокирует закрытие окна, если окно заблокировано (например, модальное окно еще открыто)
    /// </summary>
    private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
        // While Disable is in effect, the close is cancelled and none of the steps below run.
        if (AllowClosingWindow is false) e.Cancel = true;
        else {
            ExternalEventHandler.isPending = true;
            NativeWindowMethods.zg(true);
        }
    }

    private void Window_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e) => NativeWindowMethods.zg();

    /// <summary>
    /// Удаляет кнопки свернуть/развернуть окно
    /// </summary>
    private void Window_Loaded(object sender, RoutedEventArgs e) {
        // The native handle is read in Loaded, after WPF has created the HWND.
        var hWnd = new System.Windows.Interop.WindowInteropHelper(this).Handle;
        var currentStyle = NativeWindowMethods.GetWindowLong(hWnd, GWL_STYLE);
        // Only these two bits are cleared. For example, a style holding both 0x10000 and 0x20000
        // loses both, and every other bit is unchanged.
        currentStyle &= ~WS_MAXIMIZEBOX; // Удаляет кнопку "развернуть окно"
        currentStyle &= ~WS_MINIMIZEBOX; // Удаляет кнопку "минимизировать окна"
        NativeWindowMethods.SetWindowLong(hWnd, GWL_STYLE, currentStyle);
    }

    /// <summary>
    /// Разблокирует окно для дальнейшей работы
    /// </summary>
    public void Enable() {
        try {
            AllowClosingWindow = true;
            IsEnabled = true;
        } catch { }
    }

    /// <summary>
    /// Блокирует окно, чтобы нельзя было закрыть основное окно модальным окном (например)
    /// </summary>
    public void Disable() {
        try {
            AllowClosingWindow = false;
            IsEnabled = false;
        } catch { }
    }

    /// <summary>
    /// Cancel stores false in ExternalEventHandler.isCancelled, and OK below stores true. Both set
    /// AllowClosingWindow so that Close passes Window_Closing.
    /// </summary>
    private void BtnCancel_Click(object sender, RoutedEventArgs e) {
        ExternalEventHandler.isCancelled = false;
        NativeWindowMethods.zg(true);
        AllowClosingWindow = true;
        Close();
    }

    private void BtnOk_Click(object sender, RoutedEventArgs e) {
        try {
            _ = (ScatterViewModel) DataContext;
        } catch (Exception) { }

        ExternalEventHandler.isCancelled = true;
        NativeWindowMethods.zg(true);
        AllowClosingWindow = true;
        Close();
    }

    /// <summary>
    /// Разрешаем вводить только цифры
    /// Для реализации математических действий
    /// </summary>
    private void TextBox_PreviewTextInput_Math(object sender, System.Windows.Input.TextCompositionEventArgs e) =>
        e.Handled = System.Text.RegularExpressions.Regex.IsMatch(e.Text, "[^0-9-]+");

    /// <summary>
    /// Разрешаем вводить только цифры
    /// </summary>
    private void TextBox_LostFocus(object sender, RoutedEventArgs e) {
        // If the text is blank, not an integer, or zero or below, it is replaced with "1". For
        // example, "0" and "abc" become "1", while "12" stays.
        var numTb = (System.Windows.Controls.TextBox)sender;
        if (!string.IsNullOrWhiteSpace(numTb.Text)) {
            if (!int.TryParse(numTb.Text, out int tempResult) || tempResult <= 0) numTb.Text = "1";
        } else numTb.Text = "1";
    }

    /// <summary>
    /// Разрешаем вводить только цифры
    /// </summary>
    private void TextBox_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e) =>
        e.Handled = !e.Text.All(char.IsDigit);

    /// <summary>
    /// Разрешаем вводить только цифры
    /// </summary>
    private void TextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e) {
        // A blank box is left as is. An out-of-range value such as "7" becomes "0", and the new
        // "0" passes this check when TextChanged fires again.
        var tb = sender as System.Windows.Controls.TextBox; 
        if (!string.IsNullOrWhiteSpace(tb.Text))
            if (int.TryParse(tb.Text, out int num)) {
                if (num < 0 || num > 6) tb.Text = "0";
            } else tb.Text = "0";
    }

    /// <summary>
    /// Разрешаем вводить только цифры
    /// </summary>
    private void NudTextBox_LostFocus(object sender, RoutedEventArgs e) {
        var tb = sender as System.Windows.Controls.TextBox;
        // Unlike TextChanged, this handler also turns a blank box into "0", because TryParse fails
        // on empty text.
        if (int.TryParse(tb.Text, out int num)) {
            if (num < 0 || num > 6) tb.Text = "0";
        } else tb.Text = "0";
    }
}
