/*
 * View model behind the sketch mode panel. Each bindable property stores its value and raises
 * PropertyChanged with the property's name. Commands are built fresh on every read and route to
 * ApplyModeChange or HandleCancel. Setting MainMode compares the new value with the application
 * host's mode and cancels the previous mode. Setting IsViewEnabled re-applies the mode to the
 * active graphical view.
 */
#region Header
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Controls;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Controls;
using UltimateTopographyEditTool.Entities.MainPropertiesNS.MainTopoElementsTogglerPanelNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS.JustSettingsNS;
using UltimateTopographyEditTool.Entities.DrawingNS.SketchEditorNS;
using UltimateTopographyEditTool.Common.CalculationConstants;
using Common.StringNameConstants;
using UltimateTopographyEditTool.Entities.SketchingNS.SketchNS;
using Autodesk.Revit.DB.Architecture;
using ImportList;
using Autodesk.Revit.DB.ExtensibleStorage;
using UltimateTopographyEditTool.Common.RevitApiSingleInstanceNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
#endregion

internal sealed partial class SketchModeViewModel : INotifyPropertyChanged
{
    #region Notification
    public event PropertyChangedEventHandler PropertyChanged;
	/// <summary>
	/// Each read returns a new TypedCommand, so two reads never return the same instance.
	/// </summary>
	public TypedCommand<ToolCommand> ChangeCommand
	{
		#region Header
		get
		{
			return new TypedCommand<ToolCommand>(ApplyModeChange);
		}
		#endregion
	}        
	#endregion

	private bool isjjsubButtonEnabled;
	private Action pendingAction;
	private UserControl frameForControl1;
	private bool ismainPanelEnabled;
	private UserControl whenCurvereadyControl;
	private bool netdectFirstButtonEnabled;
	private ToolCommand modeMain;
	private int topY;
	private int leftX;
	private double toolWidth;
	private double toolHeight;
	private bool editSketchEnabled;
	private bool visibleCurrentView;
	private TopoKind equalsTypesMain;
	private bool considerBoarderlinesButtonEnabled;
	private bool rebuildSketchEnabled;
	private bool switchTypeEnabledToggle;
	private readonly UIDocument VisibilityExecutor;
	private string strBEdit;

	public bool IsDrawSplitLineEnabled
	{
		#region Header
		get
		{
			return isjjsubButtonEnabled;
		}
		set
		{
			isjjsubButtonEnabled = value;
			// The string passed must match the property name exactly, or bound controls will not
			// refresh.
			RaisePropertyChanged("IsDrawSplitLineEnabled");
		}
		#endregion
	}

	public UserControl UpperControl
	{
		#region Header
		get
		{
			return frameForControl1;
		}
		set
		{

			frameForControl1 = value;
			RaisePropertyChanged("UpperControl");
		}
		#endregion
	}

	public bool IsMainPanelEnabled
	{
		#region Header
		get
		{
			return ismainPanelEnabled;

		}
		set
		{
			ismainPanelEnabled = value;
			RaisePropertyChanged("IsMainPanelEnabled");
		}
		#endregion
	}

	public UserControl DownControl
	{
		#region Header
		get
		{
			return whenCurvereadyControl;
		}
		set
		{
			whenCurvereadyControl = value;
			RaisePropertyChanged("DownControl");
		}
		#endregion
	}


	public TypedCommand<IStartable> CancelCommand
	{
		#region Header
		get
		{
			return new TypedCommand<IStartable>(HandleCancel);
		}
		#endregion
	}

	public TypedCommand<IStartable> FinishCommand
	{
		#region Header
		get
		{
			return new TypedCommand<IStartable> (ApplyModeChange);
		}
		#endregion
	}

	public bool IsFinishEnabled
	{
		#region Header
		get
		{
			// The getter always returns true whatever was stored. The setter still stores the
			// value and raises the notification.
			return true;
		}
		set
		{
			netdectFirstButtonEnabled = value;
			RaisePropertyChanged("IsFinishEnabled");
		}
		#endregion
	}

	public ToolCommand MainMode
	{
		#region Header
		get
		{
			return modeMain;
		}
		set
		{
			ToolCommand ModeOld = modeMain;

			// If the value equals the host's current MainMode, Start is stored instead. Example:
			// when the host's mode is X, setting X stores Start, while setting any other mode Y
			// stores Y.
			ToolCommand curr = ApplicationHost.getInstance().MainMode.Equals(value) ? ToolCommand.Start : value;
			modeMain = curr;
			// HandleCancel receives the mode that was active before the change. It runs after the
			// new mode is stored but before bindings are notified.
			HandleCancel(ModeOld);
			RaisePropertyChanged("MainMode");
		}
		#endregion
	}

    public int Top
	{
		#region Header
		get
		{
			return topY;
		}
		set
		{
			topY = value;
			RaisePropertyChanged("Top");
		}
		#endregion
	}

	public int Left
	{
		#region Header
		get
		{
			return leftX;
		}
		set
		{
			leftX = value;
			RaisePropertyChanged("Left");
		}
		#endregion
	}

	public double Width
	{
		#region Header
		get
		{
			return toolWidth;
		}
		set
		{
			// Width and Height raise no PropertyChanged, so bindings do not refresh when these
			// values are set from code.
			toolWidth = value;
		}
		#endregion
	}

    public double Height
	{
		#region Header
		get
		{
			return toolHeight;
		}
		set
		{
			toolHeight = value;
		}
		#endregion
	}

	public bool IsEditSketchEnabled
	{
		#region Header
		get
		{
			return editSketchEnabled;
		}
		set
		{
			editSketchEnabled = value;
			RaisePropertyChanged("IsEditSketchEnabled");
		}
		#endregion
	}

    public bool IsViewEnabled
	{
		#region Header
		get
		{
			return visibleCurrentView;
		}
		set
		{
			visibleCurrentView = value;
			// The new flag is stored before ApplyModeChange runs on the active graphical view, so
			// that call already sees the new value. Bindings are notified last.
			ApplyModeChange(VisibilityExecutor.ActiveGraphicalView);
			RaisePropertyChanged("IsViewEnabled");
		}
		#endregion
	}

    public bool AreMainPropertiesEnabled
	{
		#region Header
		get
		{
			return considerBoarderlinesButtonEnabled;
		}
		set
		{
			considerBoarderlinesButtonEnabled = value;
			RaisePropertyChanged("AreMainPropertiesEnabled");
		}
		#endregion
	}

	/// <summary>
	/// Read-only, with no setter here, so this property never raises a change notification.
	/// </summary>
	public TopoKind MainTopoElementType
	{
		#region Header
		get
		{
			return equalsTypesMain;
		}
		#endregion
	}

    public bool IsResetSketchEnabled
	{
		#region Header
		get
		{
			return rebuildSketchEnabled;
		}
		set
		{
			rebuildSketchEnabled = value;
			RaisePropertyChanged("IsResetSketchEnabled");
		}
		#endregion
	}

    public bool IsSwitchTypeToggleEnabled
	{
		#region Header
		get
		{
			return switchTypeEnabledToggle;
		}
		set
		{
			switchTypeEnabledToggle = value;
			RaisePropertyChanged("IsSwitchTypeToggleEnabled");
		}
		#endregion
	}

    public String EditSketchText
	{
		#region Header
		get
		{
			return strBEdit;
		}
		set
		{
			// The field stores the translated result, so the getter returns the translated text
			// rather than the value that was assigned.
			strBEdit = new GeneraAm_CommongText().Translate(value);
			RaisePropertyChanged("EditSketchText");
		}
		#endregion
	}
}
