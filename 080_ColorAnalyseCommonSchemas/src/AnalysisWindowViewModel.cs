/*
 * Drives the analysis window. Its bindable properties raise PropertyChanged by literal name, and
 * its commands wrap the close, edit-scheme and apply handlers. The constructor stores the raw
 * value bounds, resolves the item receiver, key presser and translator from IoCContainer, and
 * fills the title, labels and visibility from the analysis type. It then selects a schema, and
 * that selection rebuilds the range list, the Ok/Apply flag, the min and max labels and the
 * elevation base description. The file also holds a list wrapper for color range schemas and a key
 * simulator that posts or injects keystrokes through user32.
 */
using Autodesk.Revit.UI;
using ColorAnalyseCommonSchemas.Entities.PressKeyNS;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.AnalysWindowNS.MVVM.ViewModel;
using ColorAnalyseCommonSchemas.IoCContainerNS;
using ColorAnalyseCommonSchemas.Misc;

using EnvironmentTextBox.Misc;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using Autodesk.Revit.DB;

internal sealed partial class AnalysisWindowViewModel : INotifyPropertyChanged
{
    #region Public Events

    public event PropertyChangedEventHandler PropertyChanged;

    #endregion

    #region Private Members

    private readonly IMultilangTranslator _multilangTranslator;
    private Document _document;
    private string _windowTitle;
    private string _maxValueLabel;
    private string _minValueLabel;
    private InternalUnitType _internalUnitTypeForEnvBoxes;
    private double _maxValueForDisplay;
    private double _minValueForDisplay;
    private Visibility _elevationBaseVisibility;
    /// <summary>
    /// Raw bounds from the constructor; every schema selection rebuilds ranges and labels from
    /// these, not from the display properties.
    /// </summary>
    private double _minValue;
    private double _maxValue;
    private IList<EnvRangeSchema> _rangeSchemas;
    private EnvRangeSchema _selectedRangeSchema;
    private bool _isOkApplyEnabled;
    private IList<RangeLabelViewModel> _rangeElementForDisplays;
    private readonly UIApplication _app;
    private readonly AnalysType _analysisType;
    private readonly IItemReceiver _itemReceiver;
    private readonly IPressKey _pressKey;
    private bool _isPressApply;
    private bool _isProcessed;
    private string _elevationBaseDescription;

    #endregion

    #region Public Properties
    /// <summary>
    /// Отмена окна
    /// </summary>
    public RelayCommand<IExecutable> CancelCommand
    {
        // Each read builds a new command around CloseWindow, so two reads give two distinct
        // instances.
        get { return new RelayCommand<IExecutable>(CloseWindow); }
    }


    /// <summary>
    /// Редактирование схемы
    /// </summary>
    public RelayCommand<IExecutable> EditSchemeCommand
    {
        get { return new RelayCommand<IExecutable>(OpenEditSchemeWindow); }
    }


    /// <summary>
    /// Применение настроек
    /// </summary>
    public RelayCommand ApplyCommand
    {
        get { return new RelayCommand(PressApply, null); }
    }


    /// <summary>
    /// Завершение окна
    /// </summary>
    public RelayCommand<IExecutable> FinishCommand
    {
        // Uses the same PressApply method group as ApplyCommand, but through the generic command,
        // so the bound IExecutable parameter reaches the handler.
        get { return new RelayCommand<IExecutable>(PressApply); }
    }




    public Document Document
    {
        get { return _document; }
        // Setters here raise PropertyChanged with a literal name even when the value is unchanged;
        // the string must match the property name or bindings miss the update.
        set { _document = value; OnPropertyChanged("Document"); }
    }

    public string WindowTitle
    {
        get { return _windowTitle; }
        set
        {
            _windowTitle = value;
            OnPropertyChanged("WindowTitle");
        }
    }

    public string MaxValueLabel
    {
        get { return _maxValueLabel; }
        set { _maxValueLabel = value; OnPropertyChanged("MaxValueLabel"); }
    }

    public string MinValueLabel
    {
        get { return _minValueLabel; }
        set { _minValueLabel = value; OnPropertyChanged("MinValueLabel"); }
    }


    public InternalUnitType InternalUnitTypeForEnvBoxes
    {
        get { return _internalUnitTypeForEnvBoxes; }
        set
        {
            _internalUnitTypeForEnvBoxes = value;
            OnPropertyChanged("InternalUnitTypeForEnvBoxes");
        }
    }


    #region Properties for EnvelopeTextBox

    public double MaxValueForDisplay
    {
        get { return _maxValueForDisplay; }
        set { _maxValueForDisplay = value; OnPropertyChanged("MaxValueForDisplay"); }
    }

    public double MinValueForDisplay
    {
        get { return _minValueForDisplay; }
        set { _minValueForDisplay = value; OnPropertyChanged("MinValueForDisplay"); }
    }
    #endregion
    public Visibility ElevationBaseVisibility
    {
        get { return this._elevationBaseVisibility; }
        set
        {
            this._elevationBaseVisibility = value;
            this.OnPropertyChanged("ElevationBaseVisibility");
        }
    }

    public IList<EnvRangeSchema> RangeSchemas
    {
        get { return _rangeSchemas; }
        set
        {
            _rangeSchemas = value;
            OnPropertyChanged("RangeSchemas");
        }
    }


    public EnvRangeSchema SelectedRangeSchema
    {
        get => this._selectedRangeSchema;
        set
        {
            this._selectedRangeSchema = value;
            // Builds the range rows from Document and the raw bounds, so all three must already be
            // set; a null schema throws here.
            this.RangeElementForDisplays = this.SelectedRangeSchema.CreateShapesInRange(this.Document, this._maxValue, this._minValue);
            // True only if some row has an EndValue of exactly 0: ends of 5 and 0 give true, ends
            // of 5 and 10 give false.
            this.IsOkApplyEnabled = this.RangeElementForDisplays.Any(obj => obj.EndValue == 0);

            // Labels are built after the rows, from the same raw bounds.
            this.CreateLabel(this._minValue);
            this.CreateMaxLabelNOW(this._maxValue);

            // Resolved on every selection rather than kept in a field.
            var elementCollector = IoCContainer.ResolveMain<IElementCollector>();


            ElevationBaseDescription =
                elementCollector
                .CreateElevationBaseDescription(this.SelectedRangeSchema.ElevationBaseElementGuid);

            // Raised last, after the dependent properties have announced their own changes.
            OnPropertyChanged("SelectedRangeSchema");
        }
    }


    public bool IsOkApplyEnabled
    {
        get { return _isOkApplyEnabled; }
        set
        {
            _isOkApplyEnabled = value;
            OnPropertyChanged("IsOkApplyEnabled");
        }
    }

    public IList<RangeLabelViewModel> RangeElementForDisplays
    {
        get => this._rangeElementForDisplays;
        set
        {
            this._rangeElementForDisplays = value;
            this.OnPropertyChanged("RangeElementForDisplays");
        }
    }

    public string ElevationBaseDescription
    {
        get => this._elevationBaseDescription;
        set
        {
            this._elevationBaseDescription = value;
            this.OnPropertyChanged("ElevationBaseDescription");
        }
    }


    #endregion

    #region Constructors

    public AnalysisWindowViewModel(
        UIApplication uiApplication,
        AnalysType analysisType,
        IList<EnvRangeSchema> rangeSchemas,
        double maxValue,
        double minValue,
        string elevationBaseElementGuid
        )
    {
        // Stored first because the SelectedRangeSchema setter at the end of the constructor reads
        // them.
        this._maxValue = maxValue;
        this._minValue = minValue;

        _itemReceiver = IoCContainer.ResolveMain<IItemReceiver>();
        _pressKey = IoCContainer.ResolveMain<IPressKey>();

        this._app = uiApplication;
        this._analysisType = analysisType;
        this._isPressApply = false;

        // Must be assigned before a schema is selected, since the setter passes it to
        // CreateShapesInRange.
        Document = uiApplication.ActiveUIDocument.Document;
        InternalUnitTypeForEnvBoxes = GetInternalUnitTypeForEnvBoxes(analysisType);
        // Resolved before the title and label helpers are called.
        _multilangTranslator = IoCContainer.ResolveMain<IMultilangTranslator>();
        WindowTitle = InitializeWindowTitle(analysisType);
        MaxValueLabel = InitializeMaxValueLabel(analysisType);
        MinValueLabel = InitializeMinValueLabel(analysisType);
        ElevationBaseVisibility = InitializeElevationBaseVisibility(analysisType);
        RangeSchemas = rangeSchemas;
        // Picks the schema whose Name equals elevationBaseElementGuid, else the first. An empty
        // list yields null, which the setter dereferences, so at least one schema is needed. A
        // null list makes FirstOrDefault throw ArgumentNullException.
        SelectedRangeSchema = RangeSchemas.FirstOrDefault(t => t.Name.Equals(elevationBaseElementGuid)) ?? RangeSchemas.FirstOrDefault();
    }



    #endregion

}




#region Helper classes
/// <summary>
/// The parameterless constructor starts with an empty list; the other stores the caller's list
/// reference as given.
/// </summary>
internal sealed class SchemaCollection
{
    public IList<ColorRangeSchema> Schemas { get; set; }

    #region Constructors
    public SchemaCollection()
    {
        Schemas = new List<ColorRangeSchema>();
    }
    public SchemaCollection(IList<ColorRangeSchema> schemas)
    {
        Schemas = schemas;
    }
    #endregion
}


internal sealed partial class PressKeySimulator
    : IPressKey
{
    #region Private Members

    private const uint WM_KEYDOWN = 0x0100;

    private const int KEYEVENTF_KEYUP = 0x0002;

    /// <summary>
    /// Static, so the handle stored by Init is shared by every instance; until Init runs it stays
    /// IntPtr.Zero.
    /// </summary>
    private static IntPtr _window = IntPtr.Zero;

    [DllImport("user32.dll", EntryPoint = "PostMessage")]
    private static extern bool PostMessage(IntPtr hWnd, uint msg, int wParam, int lParam);

    [DllImport("user32.dll", EntryPoint = "keybd_event", SetLastError = true)]
    private static extern void keybd_event(byte virtualKey, byte scanCode, int flags, int extraInfo);

    #endregion

    #region Initialization

    /// <summary>
    /// Must run before Esc, which posts to the stored handle.
    /// </summary>
    [STAThread]
    public void Init(UIApplication app)
    {
        _window = app.MainWindowHandle;
    }


    #endregion

    #region Public Methods

    public void Esc()
    {
        // Posts a WM_KEYDOWN with key code 0x1B to the stored window's queue and returns without
        // waiting; no key-up is sent.
        PostMessage(_window, WM_KEYDOWN, 0x1B, 0);
    }

    public void EscFromKeyBoard()
    {
        PressKey(0x1B);
    }

    /// <summary>
    /// Code 0xA0 stays down until ReleaseShift sends the matching key-up.
    /// </summary>
    public void PushShift()
    {
        KeyDown(0xA0);
    }

    public void ReleaseShift()
    {
        KeyUp(0xA0);
    }

    public void SendString(string txt)
    {
        // Characters outside ASCII become '?' bytes; an empty string sends nothing.
        var charValues = System.Text.Encoding.ASCII.GetBytes(txt);
        foreach (var charVal in charValues)
        {
            // Each byte is used directly as a virtual-key code and is pressed and released at
            // once.
            keybd_event(charVal, 0, 0, 0);
            keybd_event(charVal, 0, KEYEVENTF_KEYUP, 0);
        }
    }
    #endregion

}

#endregion
