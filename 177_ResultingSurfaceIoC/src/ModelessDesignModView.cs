using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// The view model of the tool's window (ModelessView): the offsets and slope the user sets, the creation mode, how many
/// elements are picked and whether the window takes input.
/// </summary>
internal sealed class ModelessDesignModView : INotifyPropertyChanged
{
    private readonly UIApplication _uiApplication;
    private readonly SlopeConnectionSettings _settings;
    private int _elementsCount;
    private bool _isEnabled = true;
    private IntPtr _windowHandle;

    public ModelessDesignModView(UIApplication uiApplication, SlopeConnectionSettings settings)
    {
        _uiApplication = uiApplication;
        _settings = settings ?? SlopeConnectionSettings.CreateDefault();
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public int ElementsCount
    {
        get => _elementsCount;
        set { _elementsCount = value; OnPropertyChanged(); }
    }

    public bool IsEnabled
    {
        get => _isEnabled;
        set { _isEnabled = value; OnPropertyChanged(); }
    }

    public double HorizontalOffset
    {
        get => _settings.HorizontalOffset;
        set { _settings.HorizontalOffset = value < 0d ? 0d : value; OnPropertyChanged(); }
    }

    public double BottomOffset
    {
        get => _settings.BottomOffset;
        set { _settings.BottomOffset = value; OnPropertyChanged(); }
    }

    public bool EnableSlopeConnection
    {
        get => _settings.EnableSlopeConnection;
        set { _settings.EnableSlopeConnection = value; OnPropertyChanged(); }
    }

    public double SlopeForView
    {
        get => _settings.SlopeForView;
        set { _settings.SlopeForView = value; OnPropertyChanged(); }
    }

    public Model.CreationMode CreationMode
    {
        get => _settings.CreationMode;
        set { _settings.CreationMode = value; OnPropertyChanged(); }
    }

    /// <summary>The settings as the user has set them (a copy: later edits in the window don't change it).</summary>
    public SlopeConnectionSettings GetSurfParams() => SlopeConnectionSettings.FromJson(_settings.ToJson());

    /// <summary>Shows the element in the active view.</summary>
    public void SetElementToVisible(ElementId elementId)
    {
        if (elementId == null || elementId == ElementId.InvalidElementId)
            return;
        _uiApplication.ActiveUIDocument?.ShowElements(elementId);
    }

    /// <summary>Keeps the window's handle (the window is made before it is shown).</summary>
    public void Give_I(IntPtr windowHandle) => _windowHandle = windowHandle;

    private void OnPropertyChanged([CallerMemberName] string name = null) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
}
