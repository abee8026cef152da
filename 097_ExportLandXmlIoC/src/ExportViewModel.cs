/*
 * Backs the export window: it holds the coordinate basis, output path, unit choice, count of
 * picked topographies and the surface selection mode, and each setter raises PropertyChanged. The
 * count decides whether Export is enabled. A change of selection mode can invoke a refresh
 * callback. When that change needs a new pick, the setter records the old mode, marks the shared
 * state as a selection-type change and posts Esc to Revit, so the running pick ends.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Converters;
using ExportLandXmlIoC.Common.MiscClasses;

internal sealed partial class ExportViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// Invoked when a mode change needs a refresh; the null-conditional call skips it while nothing
    /// is assigned.
    /// </summary>
    private Action _selectionTypeChanged;
    private readonly ILabelProvider _labelProvider;
    private ProjectScope _coordinateType;
    private string _filePath;
    private IList<DisplayUnit> _comboBoxItems;
    private DisplayUnit _selectedSystemOfMeasurement;
    private string _numberOfTopo;
    private bool _isExportActive;
    private SurfacePosition _selectionType;
    /// <summary>
    /// The mode in force before the last change that required reselection, exposed as
    /// PreviousSelectionType.
    /// </summary>
    private SurfacePosition _previousSelectionType;
    private readonly UIApplication _uiapp;

    [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
    private static extern bool SetForegroundWindow(IntPtr hWnd);

    public ExportViewModel(UIApplication uiapp, ILabelProvider labelProvider, SelectionTypeHolder selectionTypeHolder)
    {
        _uiapp = uiapp;
        CoordinateType = ProjectScope.Shared;
        ComboBoxItems = Enum.GetValues(typeof(DisplayUnit)).Cast<DisplayUnit>().ToList();
        // The unit list starts on the document's own display unit system.
        SelectedSystemOfMeasurement = uiapp.ActiveUIDocument.Document.DisplayUnitSystem;
        _labelProvider = labelProvider;
        FilePath = GetDefaultFilePath();
        // Setting "0" through the setter also turns IsExportActive off, so Export starts disabled.
        NumberOfTopo = "0";
        // This is set last and goes through the setter, which compares it with the default mode,
        // so the refresh callback or the Esc post may already run during construction.
        SelectionType = selectionTypeHolder.SelectionType;
    }

    /// <summary>
    /// Each read of these command properties builds a new command object around the same method.
    /// </summary>
    public RelayCommand<IWindowCloser> CloseWindowCommand => new RelayCommand<IWindowCloser>(CloseWindow);

    public RelayCommand<IWindowCloser> ExportCommand => new RelayCommand<IWindowCloser>(Export);

    public DelegateCommand ChooseFileCommand => new DelegateCommand(ChooseFile, null);

    public event PropertyChangedEventHandler PropertyChanged;

    public ProjectScope CoordinateType
    {
        get => _coordinateType;
        set
        {
            _coordinateType = value;
            OnPropertyChanged(nameof(CoordinateType));
        }
    }

    public string FilePath
    {
        get => _filePath;
        set
        {
            _filePath = value;
            OnPropertyChanged(nameof(FilePath));
        }
    }

    public IList<DisplayUnit> ComboBoxItems
    {
        get => _comboBoxItems;
        set
        {
            _comboBoxItems = value;
            OnPropertyChanged(nameof(ComboBoxItems));
        }
    }

    public DisplayUnit SelectedSystemOfMeasurement
    {
        get => _selectedSystemOfMeasurement;
        set
        {
            _selectedSystemOfMeasurement = value;
            OnPropertyChanged(nameof(SelectedSystemOfMeasurement));
        }
    }

    public string NumberOfTopo
    {
        get => _numberOfTopo;
        set
        {
            _numberOfTopo = value;
            // int.Parse throws on text that is not a whole number; "3" turns export on, and "0"
            // turns it off.
            int number = int.Parse(value);
            IsExportActive = number != 0;
            OnPropertyChanged(nameof(NumberOfTopo));
        }
    }

    public bool IsExportActive
    {
        get => _isExportActive;
        set
        {
            _isExportActive = value;
            OnPropertyChanged(nameof(IsExportActive));
        }
    }

    public SurfacePosition SelectionType
    {
        get => _selectionType;
        set
        {
            // The old mode is taken before assignment because both checks below compare against
            // it.
            SurfacePosition previous = _selectionType;
            _selectionType = value;
            OnPropertyChanged(nameof(SelectionType));

            if (RequiresRefresh(previous))
            {
                _selectionTypeChanged?.Invoke();
            }

            // When no new pick is needed, the setter returns here and the old mode is not
            // recorded.
            if (!RequiresReselection(previous))
            {
                return;
            }

            _previousSelectionType = previous;
            // The action flag is set before Esc is posted, so it is already in place when the pick
            // ends.
            DependencyContainer.GetCurrentState().CurrentAction = ExportLandXmlIoC.Common.Action.ChangeSelectionType;
            PressKey.Esc();
        }
    }

    public SurfacePosition PreviousSelectionType => _previousSelectionType;
}
