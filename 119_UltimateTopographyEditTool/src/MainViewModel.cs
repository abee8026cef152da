/*
 * Holds the state a bound main panel reads: enable flags for buttons and panels, two swappable
 * content controls, the window position and size, the chosen topography element type and a wrapped
 * sketch caption. Most setters store the value and then raise PropertyChanged with the property's
 * name so bindings refresh; Width and Height only store. Commands are built fresh on every get and
 * pass their parameter to a method of this class. Listeners added through AddRefreshAction share
 * one multicast delegate and run together in RaiseRefresh.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Properties;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class MainViewModel : INotifyPropertyChanged
{
    
    #region Private and backing fields
    /// <summary>
    /// Multicast delegate of refresh listeners; it is null until the first AddRefreshAction, which
    /// is why RaiseRefresh invokes it with a null check.
    /// </summary>
    private Action _splitLineEnabledChanged;
    private UserControl _upperControl;
    private bool _isMainPanelEnabled;
    private UserControl _downControl;
    private bool _drawSplitLineEnabled;
    private bool _isFinishEnabled;
    private MainMode _mainMode;
    private int _top;
    private int _left;
    private double _width;
    private double _height;
    private bool _isEditSketchEnabled;
    private bool _isViewEnabled;
    private bool _areMainPropertiesEnabled;
    private UltimateTopographyEditTool.Common.EnumsNS.TopoElemType _topoElementType;
    private bool _isResetSketchEnabled;
    private bool _isSwitchTypeToggleEnabled;
    private string _editSketchText;
    /// <summary>
    /// Read by the IsViewEnabled setter to get the active graphical view, so it must hold a
    /// document before that setter runs.
    /// </summary>
    private readonly UIDocument _uIDoc;
    #endregion

    public event PropertyChangedEventHandler PropertyChanged;

    [NotifyPropertyChangedInvocator]
    protected void OnPropertyChanged(string propertyName)
    {
        // Null-conditional, so raising a change with no subscribed bindings does nothing instead
        // of throwing.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    #region Commands

    public RelayCommand2<MainMode> ChangeCommand
    {
        // A new command object is built on every read; it passes the command parameter, typed as
        // MainMode, to ChangeMainMode.
        get { return new RelayCommand2<MainMode>(ChangeMainMode); }
    }
    private void ChangeMainMode(MainMode newmode) 
    {
        MainMode = newmode;
    }

    public bool IsDrawSplitLineEnabled
    {
        get { return _drawSplitLineEnabled; }
        set
        {
            _drawSplitLineEnabled = value;
            OnPropertyChanged("IsDrawSplitLineEnabled");
        }
    }
    public void AddRefreshAction(Action a)
    {
        // Adding the same action twice makes it run twice per RaiseRefresh; each
        // RemoveRefreshAction call removes one copy.
        _splitLineEnabledChanged += a;
    }

    public void RemoveRefreshAction(Action a)
    {
        _splitLineEnabledChanged -= a;
    }
    /// <summary>
    /// Fill in the details on this panel
    /// </summary>
    public UserControl UpperControl
    {
        get { return _upperControl; }
        set
        {
            _upperControl = value;
            OnPropertyChanged("UpperControl");
        }
    }

    /// <summary>
    /// Enable or disable the entire panel
    /// </summary>
    public bool IsMainPanelEnabled
    {
        get { return _isMainPanelEnabled; }
        set
        {
            _isMainPanelEnabled = value;
            OnPropertyChanged("IsMainPanelEnabled");
        }
    }

    /// <summary>
    /// Fill in the details on this panel
    /// </summary>
    public UserControl DownControl
    {
        get { return _downControl; }
        set
        {
            _downControl = value;
            OnPropertyChanged("DownControl");
        }
    }

    public RelayCommand2<IStateClearer> CancelCommand
    {
        get { return new RelayCommand2<IStateClearer>(RegisterSplitLine); }
    }

    public RelayCommand2<IStateClearer> FinishCommand
    {
        get { return new RelayCommand2<IStateClearer>(ExcuteFinish); }
    }

    /// <summary>
    /// Set "Finish" button enabled or not
    /// </summary>
    public bool IsFinishEnabled
    {
        get { return true; }
        set
        {
            _isFinishEnabled = value;
            OnPropertyChanged("IsFinishEnabled");
        }
    }

    #endregion

    #region Properties

    public MainMode MainMode
    {
        get { return _mainMode; }
        set
        {
            // The previous mode is kept so RegisterPropertyChangedAction can react to the change
            // from it.
            MainMode oldMainMode = _mainMode;

            // Acts as a toggle: choosing the mode the active UI document already reports sets
            // Start instead, and any other value is taken as given.
            _mainMode = ServiceContainer.GetActiveUIDocument().MainMode.Equals(value)
                ? MainMode.Start : value;

            // Runs before the change notification, so the action already sees the new _mainMode
            // while bindings still show the old one.
            RegisterPropertyChangedAction(oldMainMode);
            OnPropertyChanged("MainMode");
        }
    }

    public int Top
    {
        get { return _top; }
        set
        {
            _top = value;
            OnPropertyChanged("Top");
        }
    }

    public int Left
    {
        get { return _left; }
        set
        {
            _left = value;
            OnPropertyChanged("Left");
        }
    }

    public double Width
    {
        get { return _width; }
        set
        {
            _width = value;
        }
    }

    public double Height
    {
        get { return _height; }
        set
        {
            _height = value;
        }
    }
    public System.Drawing.Rectangle GetRectangle()
    {
        // The casts truncate toward zero, so a Width of 120.9 gives a rectangle 120 wide; Left and
        // Top are used as they are.
        return new System.Drawing.Rectangle(Left, Top, (int)Width, (int)Height);
    }
    public bool IsEditSketchEnabled
    {
        get { return _isEditSketchEnabled; }
        set
        {
            _isEditSketchEnabled = value;
            OnPropertyChanged("IsEditSketchEnabled");
        }
    }

    public bool IsViewEnabled
    {
        get { return _isViewEnabled; }
        set
        {
            _isViewEnabled = value;
            // The flag is stored first because SetIsSketchEnabled reads it back through
            // IsViewEnabled.
            SetIsSketchEnabled(_uIDoc.ActiveGraphicalView);
            OnPropertyChanged("IsViewEnabled");
        }
    }

    private void SetIsSketchEnabled(View view)
    {
        // Sketch editing is enabled only while the view flag is on and the view is a 3D or plan
        // view; any other view type gives false.
        IsEditSketchEnabled = IsViewEnabled && ViewIsPlanOr3D(view);
    }

    private bool ViewIsPlanOr3D(View view)
    {
        // "is" yields false for null, so a null view counts as neither kind.
        return view is View3D || view is ViewPlan;
    }

    public bool AreMainPropertiesEnabled
    {
        get { return _areMainPropertiesEnabled; }
        set
        {
            _areMainPropertiesEnabled = value;
            OnPropertyChanged("AreMainPropertiesEnabled");
        }
    }

    public UltimateTopographyEditTool.Common.EnumsNS.TopoElemType MainTopoElementType
    {
        get { return _topoElementType; }
    }

    public void SetTopoElementType(UltimateTopographyEditTool.Common.EnumsNS.TopoElemType topoElementType)
    {
        _topoElementType = topoElementType;
        // Always turns split-line drawing on, whatever the type; ChangeTopoElementType instead
        // turns it on only for Toposolid.
        IsDrawSplitLineEnabled = true;
        OnPropertyChanged("MainTopoElementType");
    }

    public void RaiseRefresh()
    {
        // Runs every listener in the order it was added; does nothing when none is registered.
        _splitLineEnabledChanged?.Invoke();
    }
 
    public void ChangeTopoElementType(UltimateTopographyEditTool.Common.EnumsNS.TopoElemType topoElementType)
    {
        _topoElementType = topoElementType;
        // Turns split-line drawing on for Toposolid and off for every other element type.
        IsDrawSplitLineEnabled = MainTopoElementType.Equals(UltimateTopographyEditTool.Common.EnumsNS.TopoElemType.Toposolid);
        OnPropertyChanged("MainTopoElementType");
    }

    public bool IsResetSketchEnabled
    {
        get { return _isResetSketchEnabled; }
        set
        {
            _isResetSketchEnabled = value;
            OnPropertyChanged("IsResetSketchEnabled");
        }
    }

    public bool IsSwitchTypeToggleEnabled
    {
        get { return _isSwitchTypeToggleEnabled; }
        set
        {
            _isSwitchTypeToggleEnabled = value;
            OnPropertyChanged("IsSwitchTypeToggleEnabled");
        }
    }

    public string EditSketchText
    {
        get { return _editSketchText; }
        set
        {
            // The value is wrapped by TextBalancer before it is stored, so the getter returns the
            // wrapped form rather than the assigned text.
            _editSketchText = new TextBalancer().WrapText(value);
            OnPropertyChanged("EditSketchText");
        }
    }
    #endregion
}
