/*
 * Runs a modeless WPF settings window for the surface tool. ShowWindow has to run first: it stores
 * the application and active document, loads settings for that document from the settings store,
 * builds the view model and view, places the window and makes the Revit main window its owner,
 * then shows it. The other public methods read or update the shared view model. They do nothing,
 * or return null or the IgnoreExisting mode, until a window has been built. GetWindowCorner and
 * IsCursorInsideWindow read _main directly, so they need a shown window. Closing the window clears
 * the active flag and sends Esc.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;
using static NordeZa.InterfaceTools.WindowTools;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ResultingSurfaceIoC.Entities.RevitWindowNS.MVVM.View;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PressKeyNS;
using forms = System.Windows.Forms;
using Point = System.Drawing.Point;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class TopographyEditWindowController : HighlightSettings
{
    private readonly ISettingsStore _settingsStore;
    private readonly IPressKey _pressKey;
    private UIApplication _uiApplication;
    private Document _document;

    /// <summary>
    /// True from ShowWindow until the window starts closing. It is the only state that IsWindowOpen
    /// reports.
    /// </summary>
    private bool _isActive;
    private ExistingSurfaceViewModel _modelessDesignModView;
    private Window _main;

    public TopographyEditWindowController(ISettingsStore settingsStore, IPressKey pressKey)
    {
        _settingsStore = settingsStore;
        _pressKey = pressKey;
    }

    public void ShowWindow(UIApplication uiApplication)
    {
        // This must come before LoadSettings, which reads _document.
        Initialize(uiApplication);
        SlopeConnectionSettings settings = LoadSettings();
        _main = CreateWindow(settings);
        _isActive = true;
        _main.Show();
    }

    public bool IsWindowOpen()
    {
        return _isActive;
    }

    public void SetElementsCount(int count)
    {
        if (_modelessDesignModView == null)
            return;

        _modelessDesignModView.ElementsCount = count;
    }

    public SlopeConnectionSettings GetSettings()
    {
        if (_modelessDesignModView == null)
            return null;

        return _modelessDesignModView.GetSurfParams();
    }

    public void SetEnabled(bool isEnabled)
    {
        if (_modelessDesignModView == null)
            return;

        _modelessDesignModView.IsEnabled = isEnabled;
    }

    /// <summary>
    /// Gives the top-right corner in WPF units, truncated to whole numbers. For example, Left
    /// 100.7, Width 300.2 and Top 50.9 give (400, 50).
    /// </summary>
    public Point GetWindowCorner()
    {
        return new Point((int)(_main.Left + _main.Width), (int)_main.Top);
    }

    /// <summary>
    /// Проверяет, находится ли курсор мыши в зоне формы
    /// </summary>
    public bool IsCursorInsideWindow()
    {
        double l = _main.Left;
        double r = _main.Left + _main.Width;
        double t = _main.Top;
        double b = _main.Top + _main.Height;

        // The cursor position is in screen pixels. When the window has no presentation source yet,
        // the point is tested without conversion.
        Point point = forms.Cursor.Position;
        System.Windows.Point p = new System.Windows.Point(point.X, point.Y);
        PresentationSource source = PresentationSource.FromVisual(_main);
        if (source?.CompositionTarget != null)
            p = source.CompositionTarget.TransformFromDevice.Transform(p);
        // Strict comparisons, so a cursor exactly on the border counts as outside. The cursor
        // position is converted from screen pixels to WPF units before the test.
        return p.X > l && p.X < r && p.Y > t && p.Y < b;
    }

    /// <summary>
    /// Устанавливает элемент в видимый режим
    /// </summary>
    public void SetElementToVisible(ElementId elementId)
    {
        _modelessDesignModView?.SetElementToVisible(elementId);
    }

    public Model.CreationMode GetCreationMode()
    {
        // With no window yet, the result falls back to IgnoreExisting.
        return _modelessDesignModView?.CreationMode ?? Model.CreationMode.IgnoreExisting;
    }

    /// <summary>Points are not picked on the view while existing surfaces are ignored, as in the selection and highlight steps.</summary>
    public bool IsNotSupportedMode() => GetCreationMode().Equals(Model.CreationMode.IgnoreExisting);

    /// <summary>
    /// Создает форму
    /// </summary>
    private Window CreateWindow(SlopeConnectionSettings settings)
    {
        _modelessDesignModView = new ExistingSurfaceViewModel(_uiApplication, settings);

        ModelessView modelessView = new ModelessView
        {
            DataContext = _modelessDesignModView
        };

        // EnsureHandle creates the native handle before the window is shown, so the handle can be
        // passed to the view model below.
        IntPtr hwnd = new WindowInteropHelper(modelessView).EnsureHandle();

        SetWindowLocation(_uiApplication, modelessView);
        SetWindowOwner(_uiApplication, modelessView);

        modelessView.Closing += OnWindowClosing;
        _modelessDesignModView.Give_I(hwnd);

        return modelessView;
    }

    private void OnWindowClosing(object sender, CancelEventArgs e)
    {
        _isActive = false;
        // Calls Esc on the key presser as the window closes, after marking the window inactive.
        _pressKey.Esc();
    }

    private SlopeConnectionSettings LoadSettings()
    {
        return _settingsStore.Load(_document);
    }

    private void Initialize(UIApplication uiApplication)
    {
        _uiApplication = uiApplication;
        _document = uiApplication.ActiveUIDocument.Document;
    }

    private void SetWindowLocation(UIApplication uiApplication, Window window)
    {
        Point point = WindowProvider.GetLocationPoint(uiApplication);
        // Manual startup location is needed, or WPF ignores the Top and Left set here.
        window.WindowStartupLocation = WindowStartupLocation.Manual;
        window.Top = point.Y;
        window.Left = point.X;
    }

    private void SetWindowOwner(UIApplication uiApplication, Window window)
    {
        var helper = new WindowInteropHelper(window);
        // Setting the Revit main window as owner keeps this window above Revit and makes it
        // minimize with Revit.
        helper.Owner = uiApplication.MainWindowHandle;
    }
}
