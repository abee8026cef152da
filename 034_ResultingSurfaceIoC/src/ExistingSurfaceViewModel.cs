namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Media;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ResultingSurfaceIoC.Entities.MultilangManagerNS;
using ResultingSurfaceIoC.Entities.RevitWindowNS.MVVM.View;
using ResultingSurfaceIoC.Entities.RevitWindowNS.MVVM.ViewModel;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PressKeyNS;

/// <summary>
/// view model of the main window
/// </summary>
internal sealed partial class ExistingSurfaceViewModel : INotifyPropertyChanged
{
    private IUnitFormatter _unitConverter;
    private string _existingSurfaceText;
    private bool _isExistingSelectionEnabled;
    private Model.CreationMode _creationMode;
    private bool _isImageVisible;
    private string _hideShowString;
    private int _elementsCount;
    private bool _isSomethingSelected;
    private Brush _filterSectionBrush;
    private Brush _textBoxBrush;
    private double _horizontalOffset;
    private bool _isOkEnabled;
    private double _verticalOffset;
    private bool _isVerticalOffsetValid;
    private bool _isHorizontalOffsetValid;
    private bool _enableSlopeConnection;
    private double _slope;
    private bool _isSlopeValid;
    private bool _isSelectionInProgress;
    private IResultApplier _filterSelection;
    private IPressKey _pressKeyViewModel;
    private bool _isEnabled;
    private Document _document;
    private Brush _selectionLabelBrush;
    private FontWeight _selectionLabelFontWeight;
    private string _slopeString;
    private double _maxSlope;
    private Brush _greenBrush;
    private ElementId _existingSurfaceId;
    private readonly UIApplication _uiApplication;
    private int _windowHandle;
    private Visibility _connectToExistingLabelVisibility;
    private Visibility _modifyExistingLabelVisibility;
    private Visibility _specifyExistingLabelVisibility;
    private ITranslator _multiLan;
    private string _windowTitle;
    private bool _isAccepted;

    /// <summary>
    /// Takes the handle as an int, matching the int _windowHandle field.
    /// </summary>
    [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
    public static extern int SetForegroundWindow(int hWnd);

    [DllImport("user32.dll", EntryPoint = "GetForegroundWindow")]
    private static extern nint GetForegroundWindow();

    [DllImport("user32.dll", EntryPoint = "GetWindowText", CharSet = CharSet.Auto, SetLastError = true)]
    private static extern int GetWindowText(nint hWnd, StringBuilder text, int maxCount);

    [DllImport("user32.dll", EntryPoint = "GetWindowTextLength", CharSet = CharSet.Auto, SetLastError = true)]
    private static extern int GetWindowTextLength(nint hWnd);

    /// <summary>
    /// details of how and where to create the new toposurface: create from scratch, connect to existing, or modify existing
    /// </summary>
    public Model.CreationMode CreationMode
    {
        get => _creationMode;
        set
        {
            _creationMode = value;
            // Existing-surface selection is allowed in every mode except IgnoreExisting.
            IsExistingSelectionEnabled = !CreationMode.Equals(Model.CreationMode.IgnoreExisting);

            SetConnectToExistingLabelVisibility();
            UpdateIsOkEnabled();
            SetSpecifyExistingLabelVisibility();
            SetExistingSurfaceText();

            // Changing the mode cancels any selection still running: the filter selection gets Esc
            // first, then an Esc key press is sent to Revit. Both objects must already exist when
            // this setter first runs.
            _filterSelection.Apply(LineSource.Reset);
        
            _pressKeyViewModel.Esc();

            OnPropertyChanged();
        }
    }

    /// <summary>
    /// true if the image associated with the selection mode should be shown or not
    /// </summary>
    public bool IsImageVisible => _isImageVisible;
    
    /// <summary>
    /// Each read of a command property builds a new command instance, so bindings get a fresh
    /// object every time.
    /// </summary>
    public RelayCommand HideShowCommand => new RelayCommand(HideShow);

    public RelayCommand<ICloseable> OkCommand => new RelayCommand<ICloseable>(Ok);
    
    public RelayCommand<ICloseable> CancelCommand => new RelayCommand<ICloseable>(Cancel);
    
    public RelayCommand ShowFilterWindowCommand => new RelayCommand(ShowFilterWindow);
    
    public RelayCommand SelectExistingSurfaceCommand => new RelayCommand(SelectExistingSurface);
    
    public RelayCommand SetFocusToRevitCommand => new RelayCommand(SetFocusToRevit);
    
    public RelayCommand UninstallPluginCommand => new RelayCommand(Uninstall);

    /// <summary>
    /// takes the message software needs to be shown in a label about selecting an existing surface to connect to or modifying an existing 
    /// </summary>
    public string ExistingSurfaceText
    {
        get => _existingSurfaceText;
        set
        {
            _existingSurfaceText = value;
            OnPropertyChanged(nameof(ExistingSurfaceText));
        }
    }
    
    public bool IsExistingSelectionEnabled
    {
        get => _isExistingSelectionEnabled;
        set
        {
            _isExistingSelectionEnabled = value;
            OnPropertyChanged(nameof(IsExistingSelectionEnabled));
        }
    }

    public string HideShowButtonText
    {
        get => _hideShowString;
        set
        {
            _hideShowString = value;
            OnPropertyChanged(nameof(HideShowButtonText));
        }
    }

    /// <summary>
    /// number of elements selected in the filter window
    /// </summary>
    public int ElementsCount
    {
        get => _elementsCount;
        set
        {
            _elementsCount = value;
            // A count of zero or less counts as nothing selected, and OK availability is
            // recomputed from it.
            IsSomethingSelected = ElementsCount > 0;
            UpdateIsOkEnabled();
            OnPropertyChanged(nameof(ElementsCount));
        }
    }

    /// <summary>
    /// true if something is selected in the filter window
    /// </summary>
    public bool IsSomethingSelected
    {
        get => _isSomethingSelected;
        set
        {
            _isSomethingSelected = value;
            // When nothing is selected, the label turns red and bold and the filter section goes
            // back to WhiteSmoke. When something is selected, the section is highlighted with
            // _greenBrush.
            SelectionLabelBrush = IsSomethingSelected ? Brushes.Black : Brushes.Red;
            SelectionLabelFontWeight = IsSomethingSelected ? FontWeights.Normal : FontWeights.Bold;
            FilterSectionBrush = IsSomethingSelected ? _greenBrush : Brushes.WhiteSmoke;
            OnPropertyChanged(nameof(IsSomethingSelected));
        }
    }

    /// <summary>
    /// color of the filter section, highlighted when something is selected
    /// </summary>
    public Brush FilterSectionBrush
    {
        get => _filterSectionBrush;
        set
        {
            _filterSectionBrush = value;
            OnPropertyChanged(nameof(FilterSectionBrush));
        }
    }

    /// <summary>
    /// background of the text box
    /// </summary>
    public Brush TextBoxBrush
    {
        get => _textBoxBrush;
        set
        {
            _textBoxBrush = value;
            OnPropertyChanged(nameof(TextBoxBrush));
        }
    }

    /// <summary>
    /// the horizontal offset
    /// </summary>
    public double HorizontalOffset
    {
        get => _horizontalOffset;
        set
        {
            _horizontalOffset = value;
            // Every offset, slope and validity setter re-runs UpdateIsOkEnabled, so the OK state
            // follows each edit.
            UpdateIsOkEnabled();
            OnPropertyChanged(nameof(HorizontalOffset));
        }
    }
    
    /// <summary>
    /// true if the ok button should be enabled
    /// </summary>
    public bool IsOkEnabled
    {
        get => _isOkEnabled;
        set
        {
            _isOkEnabled = value;
            OnPropertyChanged(nameof(IsOkEnabled));
        }
    }
    
    /// <summary>
    /// the vertical offset
    /// </summary>
    public double VerticalOffset
    {
        get => _verticalOffset;
        set
        {
            _verticalOffset = value;
            UpdateIsOkEnabled();
            OnPropertyChanged(nameof(VerticalOffset));
        }
    }
    
    public bool IsVerticalOffsetValid
    {
        get => _isVerticalOffsetValid;
        set
        {
            _isVerticalOffsetValid = value;
            UpdateIsOkEnabled();
            OnPropertyChanged(nameof(IsVerticalOffsetValid));
        }
    }
    
    public bool IsHorizontalOffsetValid
    {
        get => _isHorizontalOffsetValid;
        set
        {
            _isHorizontalOffsetValid = value;
            UpdateIsOkEnabled();
            OnPropertyChanged(nameof(IsHorizontalOffsetValid));
        }
    }

    /// <summary>
    /// true if the slope should be used in new topo creation
    /// </summary>
    public bool EnableSlopeConnection
    {
        get => _enableSlopeConnection;
        set
        {
            _enableSlopeConnection = value;
            UpdateIsOkEnabled();
            OnPropertyChanged(nameof(EnableSlopeConnection));
        }
    }

    /// <summary>
    /// the value of the slope
    /// </summary>
    public double Slope
    {
        get => _slope;
        set
        {
            _slope = value;
            UpdateIsOkEnabled();
            OnPropertyChanged(nameof(Slope));
        }
    }
    
    /// <summary>
    /// true if the slope is valid
    /// </summary>
    public bool IsSlopeValid
    {
        get => _isSlopeValid;
        set
        {
            _isSlopeValid = value;
            UpdateIsOkEnabled();
            OnPropertyChanged(nameof(IsSlopeValid));
        }
    }

    public bool IsEnabled
    {
        get => _isEnabled;
        set
        {
            _isEnabled = value;
            OnPropertyChanged(nameof(IsEnabled));
        }
    }
    
    public Document Document
    {
        get => _document;
        set
        {
            _document = value;
            OnPropertyChanged(nameof(Document));
        }
    }
    
    public Brush SelectionLabelBrush
    {
        get => _selectionLabelBrush;
        set
        {
            _selectionLabelBrush = value;
            OnPropertyChanged(nameof(SelectionLabelBrush));
        }
    }
    
    public FontWeight SelectionLabelFontWeight
    {
        get => _selectionLabelFontWeight;
        set
        {
            _selectionLabelFontWeight = value;
            OnPropertyChanged(nameof(SelectionLabelFontWeight));
        }
    }

    /// <summary>
    /// the string user can enter some max slope as text input
    /// </summary>
    public string MaxSlopeString
    {
        get => _slopeString;
        set
        {
            _slopeString = value;
            OnPropertyChanged(nameof(MaxSlopeString));
        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    public Visibility ConnectToExistingLabelVisibility
    {
        get => _connectToExistingLabelVisibility;
        set
        {
            _connectToExistingLabelVisibility = value;
            OnPropertyChanged(nameof(ConnectToExistingLabelVisibility));
        }
    }

    public Visibility ModifyExistingLabelVisibility
    {
        get => _modifyExistingLabelVisibility;
        set
        {
            _modifyExistingLabelVisibility = value;
            OnPropertyChanged(nameof(ModifyExistingLabelVisibility));
        }
    }

    public Visibility SpecifyExistingLabelVisibility
    {
        get => _specifyExistingLabelVisibility;
        set
        {
            _specifyExistingLabelVisibility = value;
            OnPropertyChanged(nameof(SpecifyExistingLabelVisibility));
        }
    }

    public string WindowTitle
    {
        get => _windowTitle;
        set
        {
            _windowTitle = value;
            OnPropertyChanged(nameof(WindowTitle));
        }
    }

    /// <summary>
    /// constructor for the view model
    /// </summary>
    /// <param name="revitUiApplication">revit uiApplication</param>
    /// <param name="savedSettings"></param>
    public ExistingSurfaceViewModel(
        UIApplication revitUiApplication,
        SlopeConnectionSettings savedSettings
    )
    {
        _uiApplication = revitUiApplication;
        // Requires an open active document; the view model keeps that Document for its whole life.
        Document = revitUiApplication.ActiveUIDocument.Document;
        // Runs before the title is built, because the title line reads _multiLan.
        InitiaiteStrings(savedSettings);

        // The window title is the localized excavation title with a fixed version suffix.
        WindowTitle = _multiLan.Translate(MultiLangKey.TltCreateExcavation) + " > Version 15.2.0";
        HorizontalOffset = savedSettings.HorizontalOffset;
        // Saved settings are marked valid here without being checked again.
        IsHorizontalOffsetValid = true;

        VerticalOffset = savedSettings.BottomOffset;
        IsVerticalOffsetValid = true;

        EnableSlopeConnection = savedSettings.EnableSlopeConnection;
        Slope = savedSettings.SlopeForView;
        IsSlopeValid = true;
        // Set through the field because IsImageVisible has no setter and raises no change event.
        _isImageVisible = false;
        
        // Goes through the CreationMode setter, so this also sends Esc to the selection objects
        // and refreshes labels and OK state.
        CreationMode = Model.CreationMode.IgnoreExisting;
        // No existing surface is chosen at start, and the label text is built for that empty
        // choice.
        _existingSurfaceId = ElementId.InvalidElementId;
        SetExistingSurfaceText(_existingSurfaceId);
    }

    /// <summary>
    /// The settings the window was confirmed with; null until OK is pressed, since no settings
    /// means no confirmed result for the selection command.
    /// </summary>
    public SlopeConnectionSettings GetSurfParams()
    {
        if (!_isAccepted)
        {
            return null;
        }

        return new SlopeConnectionSettings(HorizontalOffset, VerticalOffset, EnableSlopeConnection, Slope, CreationMode);
    }

    /// <summary>
    /// Takes the existing topography element the selection chose and shows it in the label.
    /// </summary>
    public void SetElementToVisible(ElementId elementId)
    {
        _existingSurfaceId = elementId ?? ElementId.InvalidElementId;
        SetExistingSurfaceText(_existingSurfaceId);
        SetSpecifyExistingLabelVisibility();
        UpdateIsOkEnabled();
    }

    /// <summary>
    /// Keeps the window's own handle, as the int the foreground calls take.
    /// </summary>
    public void Give_I(IntPtr windowHandle)
    {
        _windowHandle = windowHandle.ToInt32();
    }

    private void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Takes the services from the tool's container and the texts, brushes and limits the window
    /// shows before any property setter runs.
    /// </summary>
    private void InitiaiteStrings(SlopeConnectionSettings savedSettings)
    {
        _multiLan = DependencyContainer.GetTranslator();
        _unitConverter = DependencyContainer.GetUnitFormatter();
        _filterSelection = DependencyContainer.GetResultApplier();
        _pressKeyViewModel = DependencyContainer.GetPressKey();
        _pressKeyViewModel.Init(_uiApplication);
        _unitConverter.SetUnits(Document.GetUnits());

        _greenBrush = Brushes.LightGreen;
        TextBoxBrush = Brushes.White;
        _maxSlope = savedSettings.SteepSlopeTangent();
        MaxSlopeString = _unitConverter.Format(_maxSlope, InternalUnitType.Slope);
        HideShowButtonText = _multiLan.Translate(MultiLangKey.TxtShow);
        IsEnabled = true;
        IsSomethingSelected = false;
    }

    /// <summary>
    /// OK needs elements chosen in the filter window, valid offsets, a valid slope when the sloped
    /// connection is on, and an existing surface in every mode but IgnoreExisting.
    /// </summary>
    private void UpdateIsOkEnabled()
    {
        bool existingChosen = CreationMode.Equals(Model.CreationMode.IgnoreExisting)
                              || (_existingSurfaceId != null && !_existingSurfaceId.Equals(ElementId.InvalidElementId));
        IsOkEnabled = IsSomethingSelected && IsHorizontalOffsetValid && IsVerticalOffsetValid
                      && (!EnableSlopeConnection || IsSlopeValid) && existingChosen;
    }

    private void SetConnectToExistingLabelVisibility()
    {
        ConnectToExistingLabelVisibility = CreationMode.Equals(Model.CreationMode.ConnectToExisting) ? Visibility.Visible : Visibility.Collapsed;
        ModifyExistingLabelVisibility = CreationMode.Equals(Model.CreationMode.ModifyExisting) ? Visibility.Visible : Visibility.Collapsed;
    }

    /// <summary>
    /// The prompt to specify an existing topography shows while a mode needs one and none is chosen.
    /// </summary>
    private void SetSpecifyExistingLabelVisibility()
    {
        bool missing = _existingSurfaceId == null || _existingSurfaceId.Equals(ElementId.InvalidElementId);
        SpecifyExistingLabelVisibility = !CreationMode.Equals(Model.CreationMode.IgnoreExisting) && missing ? Visibility.Visible : Visibility.Collapsed;
    }

    private void SetExistingSurfaceText()
    {
        SetExistingSurfaceText(_existingSurfaceId);
    }

    /// <summary>
    /// The chosen element's name, or the text for none when no element is chosen or the document
    /// no longer holds it.
    /// </summary>
    private void SetExistingSurfaceText(ElementId elementId)
    {
        Element element = elementId == null || elementId.Equals(ElementId.InvalidElementId) ? null : Document?.GetElement(elementId);
        ExistingSurfaceText = element == null ? _multiLan?.Translate(MultiLangKey.TxtNone) : element.Name;
    }

    private void HideShow(object parameter)
    {
        _isImageVisible = !_isImageVisible;
        HideShowButtonText = _multiLan.Translate(_isImageVisible ? MultiLangKey.TxtHide : MultiLangKey.TxtShow);
        OnPropertyChanged(nameof(IsImageVisible));
    }

    private void Ok(ICloseable window)
    {
        _isAccepted = true;
        window?.Close();
    }

    private void Cancel(ICloseable window)
    {
        _isAccepted = false;
        window?.Close();
    }

    /// <summary>
    /// Hands the next step of the selection round to the element picker, and ends the pick that
    /// is running in Revit so the round takes it.
    /// </summary>
    private void ShowFilterWindow(object parameter)
    {
        _filterSelection.Apply(LineSource.ElementPicking);
        _pressKeyViewModel.Esc();
    }

    /// <summary>
    /// Hands the next step of the selection round to the pick of an existing surface.
    /// </summary>
    private void SelectExistingSurface(object parameter)
    {
        _filterSelection.Apply(LineSource.ExternalCommand);
        _pressKeyViewModel.Esc();
    }

    /// <summary>
    /// While this window has the focus, gives it back to the Revit window.
    /// </summary>
    private void SetFocusToRevit(object parameter)
    {
        nint foreground = GetForegroundWindow();
        if (foreground != _windowHandle)
        {
            return;
        }

        SetForegroundWindow(_uiApplication.MainWindowHandle.ToInt32());
    }

    /// <summary>
    /// Starts the uninstaller of the installed product (the registry entry's command).
    /// </summary>
    private void Uninstall(object parameter)
    {
        DependencyContainer.GetCacheReset().LaunchInstalledTool();
    }
}
