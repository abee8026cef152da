/*
 * View model behind a WPF panel that works on a Revit document: it exposes bindable enable flags,
 * two hosted user controls, window position and size, and commands for choosing a mode and for
 * finishing or cancelling. A mode chosen through ChangeCommand passes through the MainMode setter,
 * which resolves the new value against the mode held in the shared IoCContainer state and hands
 * the previous mode to Change. Change then writes the mode back to that shared state and either
 * resets views and stops the sketch drawer or sends an Esc key press. Finish and Cancel record in
 * shared state which button ended the session before closing the window.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidElementFactoryNS;
using UltimateTopographyEditTool.Entities.CurveDrawerEditSketchNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.CsToWPFIntegrationNS.MVVM.ViewModel;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Properties;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.ViewModel;

internal class MainViewModel : INotifyPropertyChanged
{
    #region Implementation of INotifyPropertyChanged

    public event PropertyChangedEventHandler? PropertyChanged;

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        // The handler is copied to a local first, so a handler removed between the null check and
        // the call cannot cause a null invocation.
        PropertyChangedEventHandler? propertyChangedEventHandler = PropertyChanged;
        if (propertyChangedEventHandler == null) return;
        
        propertyChangedEventHandler(this, new PropertyChangedEventArgs(propertyName));
    }

    #endregion

    private bool _isDrawSplitLineEnabled;
    private UserControl _upperControl;
    private bool _isMainPanelEnabled;
    private UserControl _downControl;
    private bool _isFinishEnabled;
    private MainMode _mainMode;
    private int _top;
    private int _left;
    private double _width;
    private double _height;
    private bool _isEditSketchEnabled;
    private bool _isViewEnabled;
    private TopoElemType _mainTopoElementType;
    private readonly Document _doc;
    private readonly IToposolidElementCreator _toposolidElementCreator;
    private bool _areMainPropertiesEnabled;
    private bool _isResetSketchEnabled;
    private bool _isSwitchTypeToggleEnabled;

    /// <summary>
    /// Each read of this property builds a new RelayCommand instance.
    /// </summary>
    public RelayCommand<MainMode> ChangeCommand => new RelayCommand<MainMode>(SetMainMode);

    private void SetMainMode(MainMode obj)
    {
        MainMode = obj;
    }

    public MainViewModel(Document doc)
    {
        _doc = doc;
        // Resolved once here; GetInvalidTopoElement later checks its exact runtime type to decide
        // whether a toposolid can be built.
        _toposolidElementCreator = IoCContainer.ResolveMain<IToposolidElementCreator>();

        // Only these three flags start enabled; every other flag keeps its default of false until
        // set.
        IsMainPanelEnabled = true;
        IsSwitchTypeToggleEnabled = true;
        IsViewEnabled = true;
    }


    public bool IsDrawSplitLineEnabled
    {
        get => _isDrawSplitLineEnabled;
        set
        {
            _isDrawSplitLineEnabled = value;
            OnPropertyChanged();
        }
    }

    public event Action? CloseEvent;

    public UserControl UpperControl
    {
        get => _upperControl;
        set
        {
            _upperControl = value;
            OnPropertyChanged();
        }
    }

    public bool IsMainPanelEnabled
    {
        get => _isMainPanelEnabled;
        set
        {
            _isMainPanelEnabled = value;
            OnPropertyChanged();
        }
    }

    public UserControl DownControl
    {
        get => _downControl;
        set
        {
            _downControl = value;
            OnPropertyChanged();
        }
    }

    public RelayCommand<ICloseable> CancelCommand => new RelayCommand<ICloseable>(Cancel);

    public RelayCommand<ICloseable> FinishCommand => new RelayCommand<ICloseable>(Finish);

    private void Finish(ICloseable obj)
    {
        // EscSender is written before Close so the value is already in shared state when the
        // window closes; with a null argument the sender is still recorded but nothing is closed.
        IoCContainer.CurrentState.EscSender = EscSender.Finish;
        obj?.Close();
    }

    private void Cancel(ICloseable obj)
    {
        IoCContainer.CurrentState.EscSender = EscSender.Cancel;
        obj?.Close();
    }

    /// <summary>
    /// The getter returns true whatever the stored field holds; the setter only stores the value
    /// and raises the notification.
    /// </summary>
    public bool IsFinishEnabled { get => true; 
        set
        {
            _isFinishEnabled = value;
            OnPropertyChanged();
        }
    }

    public MainMode MainMode
    {
        get => _mainMode;
        set
        {
            MainMode before = _mainMode;
            // The comparison is against the shared state's mode, not _mainMode, and picking the
            // active mode again toggles it off. For example, if the shared mode is
            // StandardElements and StandardElements is chosen, the value stored is Default.
            MainMode valueToSet =  IoCContainer.CurrentState.MainMode.Equals(value) ? MainMode.Default : value;
                   
            _mainMode = valueToSet;
            // The previous value goes to Change, which reads the new value back through the
            // property.
            Change(before);
            OnPropertyChanged();
        }
    }

    private void Change(MainMode prevMode)
    {
        // The shared state is updated before any view or sketch action runs, so those actions see
        // the new mode.
        IoCContainer.CurrentState.MainMode = MainMode;

        // Leaving StandardElements resets the views for the new mode, sets EscSender and
        // PostAction, and stops the sketch drawer, then returns without sending Esc. Every other
        // transition only simulates an Esc key press.
        if (prevMode.Equals(MainMode.StandardElements))
        {
            IoCContainer.ViewSetter.SetViews(MainMode);
            IoCContainer.CurrentState.EscSender = EscSender.Init;
            IoCContainer.CurrentState.PostAction = PostAction.Finish;
            IoCContainer.ResolveMain<ICurveDrawerEditSketch>().SendStop();
            return;
        }

        IoCContainer.PressKey.Esc();
    }

    public int Top
    {
        get => _top;
        set
        {
            _top = value;
            OnPropertyChanged();
        }
    }

    public int Left
    {
        get => _left;
        set
        {
            _left = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Width and Height raise no change notification, so bindings are not refreshed when these
    /// values are set from code.
    /// </summary>
    public double Width
    {
        get => _width;
        set { _width = value; }
    }

    public double Height
    {
        get => _height;
        set { _height = value; }
    }

    public System.Drawing.Rectangle GetViewSize()
    {
        // The casts drop the fractional part, so a width of 300.7 becomes 300.
        return new System.Drawing.Rectangle(Left, Top, (int)Width, (int)Height);
    }

    public bool IsEditSketchEnabled
    {
        get => _isEditSketchEnabled;
        set
        {
            _isEditSketchEnabled = value;
            OnPropertyChanged();
        }
    }

    public bool IsViewEnabled
    {
        get => _isViewEnabled;
        set
        {
            _isViewEnabled = value;
            OnPropertyChanged();
        }
    }

    
    public bool AreMainPropertiesEnabled
    {
        get => _areMainPropertiesEnabled;
        set
        {
            _areMainPropertiesEnabled = value;
            OnPropertyChanged();
        }
    }

    public TopoElemType MainTopoElementType => _mainTopoElementType;

    private ITopoElement? GetInvalidTopoElement(TopoElemType topoElementType)
    {
        // A toposolid is built only when the creator's type exactly matches
        // ToposolidElementCreatorForLowerVersions, so subclasses do not qualify. Any other type
        // returns null.
        switch (topoElementType)
        {
            case TopoElemType.TopographySurface:
                return new TopographySurfaceElement(_doc);
            case TopoElemType.Toposolid when _toposolidElementCreator.GetType() == typeof(ToposolidElementCreatorForLowerVersions):
                return _toposolidElementCreator.Create(_doc, null, true);
            default:
                return null;
        }
    }

    public void SetInitialMainTopoElementType(TopoElemType type)
    {
        // The backing field is set directly. The IsDrawSplitLineEnabled setter already raises a
        // notification, so the explicit call after it raises a second one.
        _mainTopoElementType = type;
        
        OnPropertyChanged(nameof(MainTopoElementType));
        IsDrawSplitLineEnabled = true;
        
        OnPropertyChanged(nameof(IsDrawSplitLineEnabled));
    }

    /// <summary>
    /// With no subscribers, nothing happens.
    /// </summary>
    public void RaiseCloseEvent()
    {
        CloseEvent?.Invoke();
    }


    public void SetTopoElementType(TopoElemType type)
    {
        _mainTopoElementType = type;
        // Split lines are enabled only when the type is Toposolid; switching to any other type
        // disables them.
        IsDrawSplitLineEnabled = MainTopoElementType.Equals(TopoElemType.Toposolid);
        
        OnPropertyChanged(nameof(MainTopoElementType));
    }
    


    /// <summary>
    /// The assembly's simple name, without version or culture, is inserted into the pack
    /// URI.
    /// </summary>
    public string? IconUri => $"pack://application:,,,/{System.Reflection.Assembly.GetExecutingAssembly().GetName().Name};component/Images/CopyIcon.PNG";

    public bool IsResetSketchEnabled
    {
        get => _isResetSketchEnabled;
        set
        {
            _isResetSketchEnabled = value;
            OnPropertyChanged();
        }
    }

    public bool IsSwitchTypeToggleEnabled
    {
        get => _isSwitchTypeToggleEnabled;
        set
        {
            _isSwitchTypeToggleEnabled = value;
            OnPropertyChanged();
        }
    }
}
