/*
 * Shows a WPF progress window inside Revit, with a bar that other code advances by calling
 * UpdateProgressBar. That call stores the value and has the window's dispatcher apply it to the
 * bar. A public static flag is reset when a window is constructed and set when it closes. Closing
 * is refused while GlobalFlags.IsEnabled is false. The file also declares user32 window-style
 * imports with static style caches, and enums for grid field kinds, coordinate and elevation
 * bases, UI actions and import modes.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Runtime.InteropServices;
using System.Reflection;
using Autodesk.Revit.UI;
using Autodesk.Windows;
using String = System.String;

namespace ImportList.UI.Views.Windows
{
    public partial class ProgressWindow : Window
    {
        /// <summary>
        /// Static and shared by all instances, so constructing any new window resets it even if an
        /// earlier one already closed.
        /// </summary>
        public static bool IsWindowClosed = false;
        public ProgressWindow(UIApplication uiapp)
        {
            IsWindowClosed = false;
            InitializeComponent();
            Title = F2.f98262907;
            SetWindowIcon();
            WindowPlacement.PlaceWindow(uiapp, this, false);
        }
        private void SetWindowIcon()
        {
            Icon = MultiLan.ResourceConfigurator.Icon;
            // The URI fallback is tried only when the configured icon is null, and any exception
            // there is swallowed, so the window still opens without an icon.
            if (Icon == null)
            {
                try
                {
                    string executingAssemblyName = Assembly.GetExecutingAssembly().GetName()!.Name!;
                    Icon = new System.Windows.Media.Imaging.BitmapImage(new Uri(F2.f98257359 + executingAssemblyName + F2.f98257377));
                }
                catch
                {
                }
            }
        }

        private delegate void ProgressCallback();
        public void UpdateProgressBar(int value)
        {
            // The value goes into a field first because the parameterless callback cannot carry
            // it; Invoke is synchronous, so the caller waits until the bar has been set.
            progressValue = value;
            Dispatcher?.Invoke(new ProgressCallback(UpdateValue), System.Windows.Threading.DispatcherPriority.Background);
        }
        private void UpdateValue()
        {
            progressBar.Value = progressValue;
        }
        private int progressValue = 0;

        private void Window_Closed(object sender, EventArgs e)
        {
            IsWindowClosed = true;
        }
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // While this stays false the close is cancelled, so Window_Closed does not run and
            // IsWindowClosed remains false.
            if (GlobalFlags.IsEnabled == false)
            {
                e.Cancel = true; // Отменяем закрытие
            }
        }
    }
}

internal static partial class WindowStyleNative
{
    [DllImport("user32.dll")]
    public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

    [DllImport("user32.dll")]
    public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

    public static int? StyleCache;
    public static int? ExStyleCache;
}

namespace ImportList.UI.Views.DataBaseView.ViewEntities
{
    public enum TempParameterMode
    {
        Image,
        SymbolSize,
        ScaleFactor
    }
}
namespace ImportList.Common
{
    public enum DataGridFieldType
    {
        TextBox,
        ComboBox,
        Material,
        TypeName,
        Image,
        TypeMark,
        Measurable,
        IgnoreColumn,
        PlantFamily,
    }
    public enum CoordinateSystemBasis
    {
        Shared,
        ProjectInternal,
    }
    public enum ElevationBaseEnum
    {
        BasePoint,
        SurveyPoint,
        InternalOrigin,
        Level,
    }
    public enum UIAction
    {
        Initial, Wait, Cancel, CreateTopography, LocateObjects, CheckUnits
    }
    public enum ImportMode
    {
        CreateTopography, LocateObjects
    }
    public enum EnvParameterType
    {
        None,
        CoordinateParameter,
        InstanceParameter,
        TypeParameter,
    }
}
