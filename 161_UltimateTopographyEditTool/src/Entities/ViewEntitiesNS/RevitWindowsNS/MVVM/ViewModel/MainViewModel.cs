/*
 * Backs a WPF window inside Revit. It exposes bindable enable flags, two swappable user controls,
 * the window position and size, and the current topography element type, and most setters raise
 * PropertyChanged. A mode choice arrives through ChangeCommand and passes the MainMode setter.
 * Change then pushes it into the shared state held by IoC.IoCContainer, where it also drives view
 * setup, a sketch stop or an Esc key press. Finish and Cancel record in that same shared state
 * whether the window was closed by button or by Esc, then close it.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SketchPlaneManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidElementFactoryNS;
using UltimateTopographyEditTool.Entities.CurveDrawerEditSketchNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using Document = Autodesk.Revit.DB.Document;
using Rectangle = System.Drawing.Rectangle;
using Toposolid = Autodesk.Revit.DB.Toposolid;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.ViewModel;

internal class MainViewModel
    : System.ComponentModel.INotifyPropertyChanged
{
    /// <summary>
    /// Revit document handed to GetInvalidTopoElement when it builds placeholder elements.
    /// </summary>
    private readonly Document _doc;
    

    /// <summary>
    /// Resolved once from the IoC container in the constructor; in this class it is used only for
    /// the Toposolid placeholder.
    /// </summary>
    private readonly IToposolidElementCreator _toposolidElementCreator;
        
    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;


    [UltimateTopographyEditTool.Properties.NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        // Copying the delegate to a local means a subscriber removed after the null check cannot
        // make Invoke throw.
        var handler = PropertyChanged;
        handler?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
    }

    public RelayCommand<MainMode> ChangeCommand =>
        new RelayCommand<MainMode>(SetMainMode);

    /// <summary>
    /// Routes the command argument through the MainMode setter, so the toggle rule and Change run
    /// on every click.
    /// </summary>
    private void SetMainMode(MainMode obj)
    {
        MainMode = obj;
    }

    public MainViewModel(Document doc)
    {
        _doc = doc;
        // Only these three flags start enabled; the other flag fields keep their default false
        // until set from outside.
        IsMainPanelEnabled = true;
        IsViewEnabled = true;
        IsSwitchTypeToggleEnabled = true;
        _toposolidElementCreator = IoC.IoCContainer.ResolveMain<IToposolidElementCreator>();
    }

    #region IsDrawSplitLineEnabled

    private bool _isDrawSplitLineEnabled;

    /// <summary>
    /// SetInitialMainTopoElementType and SetTopoElementType set this true only when the element
    /// type is Toposolid.
    /// </summary>
    public bool IsDrawSplitLineEnabled
    {
        get => _isDrawSplitLineEnabled;
        set
        {
            _isDrawSplitLineEnabled = value;
            OnPropertyChanged(nameof(IsDrawSplitLineEnabled));
        }
    }

    #endregion

    #region CloseEvent

    /// <summary>
    /// Raised by RaiseCloseEvent; invoking it with no subscribers attached does nothing.
    /// </summary>
    public event System.Action CloseEvent;

    #endregion



    #region UpperControl

    private UserControl _upperControl;

    public UserControl UpperControl
    {
        get => _upperControl;
        set
        {
            _upperControl = value;
            OnPropertyChanged(nameof(UpperControl));
        }
    }

    #endregion
    #region IsMainPanelEnabled

    private bool _isMainPanelEnabled;

    public bool IsMainPanelEnabled
    {
        get => _isMainPanelEnabled;
        set
        {
            _isMainPanelEnabled = value;
            OnPropertyChanged(nameof(IsMainPanelEnabled));
        }
    }

    #endregion

    #region DownControl

    private UserControl _downControl;

    public UserControl DownControl
    {
        get => _downControl;
        set
        {
            _downControl = value;
            OnPropertyChanged(nameof(DownControl));
        }
    }

    #endregion

    public RelayCommand<ICloseable> CancelCommand => new RelayCommand<ICloseable>(Cancel);

    public RelayCommand<ICloseable> FinishCommand => new RelayCommand<ICloseable>(Finish);


    private void Finish(ICloseable obj)
    {
        // Records in the shared state that the window was closed by the button, then closes the
        // view if one was passed; a null argument only records the sender.
        IoC.IoCContainer.CurrentState.EscSender = EscSender.Button;
        obj?.Close();
    }

    private void Cancel(ICloseable obj)
    {
        // Works the same as Finish, but records ESC as the sender.
        IoC.IoCContainer.CurrentState.EscSender = EscSender.ESC;
        obj?.Close();
    }

    #region IsFinishEnabled

    private bool _isFinishEnabled;

    public bool IsFinishEnabled
    {
        get => true;
        set
        {
            _isFinishEnabled = value;
            OnPropertyChanged(nameof(IsFinishEnabled));
        }
    }

    #endregion

    #region MainMode

    private MainMode _mainMode;

    public MainMode MainMode
    {
        get => _mainMode;
        set
        {
            // The new mode is stored first, so bindings and Change read it; prevMode is the one
            // before the click.
            var prevMode = _mainMode;
            // The request is compared with the shared state's mode, not the local field, so
            // choosing the mode that is already active switches back to ChooseElement. For
            // example, clicking EditElement while EditElement is current yields ChooseElement,
            // with prevMode EditElement.
            var newMode = IoC.IoCContainer.CurrentState.MainMode.Equals(value) ? MainMode.ChooseElement : value;
            _mainMode = newMode;
            // Called without a name, so CallerMemberName supplies MainMode.
            OnPropertyChanged();
            Change(prevMode);
        }
    }

    private void Change(MainMode prevMode)
    {
        // The shared state receives the mode just set.
        IoC.IoCContainer.CurrentState.MainMode = MainMode;
        switch (MainMode)
        {
            case MainMode.ChooseElement:
                {
                    // Coming back from EditElement only tells the shared state to continue; any
                    // other previous mode makes the view setter set up the views for
                    // ChooseElement.
                    if (prevMode.Equals(MainMode.EditElement))
                    {
                        IoC.IoCContainer.CurrentState.PostAction = PostAction.Continue;
                    }

                    else
                    {
                        IoC.IoCContainer.ViewSetter.SetViews(MainMode);
                    }

                    break;
                }

            case MainMode.EditElement:
                {
                    // Entering edit mode resets the sender recorded by Finish or Cancel to NotSet.
                    IoC.IoCContainer.CurrentState.EscSender = EscSender.NotSet;
                    break;
                }
            case MainMode.ExitTool:
                {
                    // Exiting from any mode except EditElement stops the curve drawer directly;
                    // exiting from EditElement sends an Esc key press instead.
                    var b = !prevMode.Equals(MainMode.EditElement);
                    if (b)
                    {
                        IoC.IoCContainer
                            .ResolveMain<ICurveDrawerEditSketch>()
                            .SendStop();
                    }

                    else
                    {
                        IoC.IoCContainer
                            .PressKey
                            .Esc();
                    }

                    
                    break;
                }
        }
    }
    #endregion
    #region Top

    private int _top;

    public int Top
    {
        get => _top;
        set
        {
            _top = value;
            OnPropertyChanged(nameof(Top));
        }
    }

    #endregion
    #region Left

    private int _left;

    public int Left
    {
        get => _left;
        set
        {
            _left = value;
            OnPropertyChanged(nameof(Left));
        }
    }

    #endregion
    #region Width

    private double _width;

    public double Width
    {
        get => _width;
        set => _width = value;
    }

    #endregion

    #region Height

    private double _height;

    public double Height
    {
        get => _height;
        set => _height = value;
    }

    #endregion

    public Rectangle GetViewSize()
    {
        // The double size is cast to int, which truncates: Left 10, Top 20, Width 300.7 and Height
        // 200.2 give the rectangle 10, 20, 300, 200.
        return new Rectangle(Left, Top, (int)Width, (int)Height);
    }

    #region IsEditSketchEnabled

    private bool _isEditSketchEnabled;

    public bool IsEditSketchEnabled
    {
        get => _isEditSketchEnabled;
        set
        {
            _isEditSketchEnabled = value;
            OnPropertyChanged(nameof(IsEditSketchEnabled));
        }
    }

    #endregion
    #region IsViewEnabled

    private bool _isViewEnabled;

    public bool IsViewEnabled
    {
        get => _isViewEnabled;
        set
        {
            _isViewEnabled = value;
            OnPropertyChanged(nameof(IsViewEnabled));
        }
    }

    #endregion

    #region AreMainPropertiesEnabled

    private bool _areMainPropertiesEnabled;

    public bool AreMainPropertiesEnabled
    {
        get => _areMainPropertiesEnabled;
        set
        {
            _areMainPropertiesEnabled = value;
            OnPropertyChanged(nameof(AreMainPropertiesEnabled));
        }
    }

    #endregion

    #region MainTopoElementType

    private TopoElemType _mainTopoElementType;
    /// <summary>
    /// Has no setter and raises no change of its own; the two type-setting methods below notify
    /// IconUri instead.
    /// </summary>
    public TopoElemType MainTopoElementType =>
        _mainTopoElementType;

    // Создаем экземпляр "пустого" элемента в зависимости от начального выбора пользователя
    private ITopoElement GetInvalidTopoElement(TopoElemType topoElementType)
    {
        // Toposurface gives a TopographySurfaceElement with no Revit element, Toposolid asks the
        // creator with a null Toposolid and true, and any other type gives null.
        return topoElementType == TopoElemType.Toposurface
            ? new TopographySurfaceElement(_doc, null)
            : topoElementType == TopoElemType.Toposolid
                ? _toposolidElementCreator.Create(_doc, (Toposolid)null, true)
                : null;
    }

    /// <summary>
    /// Задать явно начальный выбор пользователя по типу происходящего: либо топоповерхность, либо топотвёрдое
    /// </summary>
    public void SetInitialMainTopoElementType(TopoElemType type)
    {
        _mainTopoElementType = type;
        // Split lines are offered only for Toposolid; IconUri is refreshed because it is derived
        // from the type.
        IsDrawSplitLineEnabled = type == TopoElemType.Toposolid;
        OnPropertyChanged(nameof(IconUri));
    }

    public void RaiseCloseEvent()
    {
        CloseEvent?.Invoke();
    }

    public void SetTopoElementType(TopoElemType type)
    {
        // Does the same work as SetInitialMainTopoElementType, except that IconUri is notified
        // before the split-line flag is set.
        _mainTopoElementType = type;
        OnPropertyChanged(nameof(IconUri));
        var val = MainTopoElementType;
        IsDrawSplitLineEnabled = val.Equals(TopoElemType.Toposolid);
    }
    #endregion

    /// <summary>
    /// Built from the executing assembly name and the enum name, so Toposolid maps to
    /// assets/images/Toposolid.ico inside that assembly; only the two type-setting methods raise a
    /// change for it.
    /// </summary>
    public string IconUri => $"pack://application:,,,/{System.Reflection.Assembly.GetExecutingAssembly().GetName().Name};component/assets/images/{MainTopoElementType.ToString()}.ico";

    #region IsResetSketchEnabled

    private bool _isResetSketchEnabled;

    public bool IsResetSketchEnabled
    {
        get => _isResetSketchEnabled;
        set
        {
            _isResetSketchEnabled = value;
            OnPropertyChanged(nameof(IsResetSketchEnabled));
        }
    }

    #endregion

    #region IsSwitchTypeToggleEnabled

    private bool _isSwitchTypeToggleEnabled;

    public bool IsSwitchTypeToggleEnabled
    {
        get => _isSwitchTypeToggleEnabled;
        set
        {
            _isSwitchTypeToggleEnabled = value;
            OnPropertyChanged(nameof(IsSwitchTypeToggleEnabled));
        }
    }

    #endregion
}
