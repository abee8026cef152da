/*
 * Holds the state and wiring of the scatter tool. ScatterSettings keeps the user's placement
 * choices and their defaults. The controllers build WPF panels and give each panel a view model
 * that wraps the shared ScatterViewModel. The two command classes adapt delegates to ICommand.
 * ExporterFactory chooses a Revit export context by view type, and SurfaceAligner runs its work
 * inside a transaction that it opens only when the document is not already modifiable. The
 * remaining types mostly store constants, defaults and the dependencies handed to their
 * constructors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Input;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Keeps the document, the settings and the point list, plus one Random created per instance and
/// reused for every draw.
/// </summary>
internal sealed class PointScatterer
{
    private readonly Document document;
    private readonly ScatterSettings settings;
    private readonly List<XYZ> points = new();
    private readonly System.Random random = new();

    public PointScatterer(Document f, ScatterSettings t, System.Collections.Generic.List<XYZ> x)
    {
        document = f;
        settings = t;
        // The caller's list replaces the empty list from the field initializer, so this object and
        // the caller refer to the same list.
        points = x;
    }
}

/// <summary>
/// Builds two panels, one for default mode and one for assembly selection, each with its own view
/// model. Both view models receive the same ScatterViewModel, so they share state through it, and
/// the assembly one also gets the document.
/// </summary>
internal sealed class DefaultModeController : IUserControlHost
{
    private readonly Document document;
    private readonly UIDocument uiDocument;
    private readonly ScatterViewModel viewModel;
    private readonly LineScatterIoC.Entities.RevitWindowNS.MVVM.UserControls.Panels.DefaultModePanel defaultModePanel;
    private readonly HighlightViewModel highlightViewModel;
    private readonly LineScatterIoC.Entities.RevitWindowNS.MVVM.UserControls.Panels.SelectAssemblyMode.SelectAssemblyModePanel selectAssemblyModePanel;
    private readonly AssemblySelectionViewModel assemblySelectionViewModel;

    public DefaultModeController(Document f, ScatterViewModel t)
    {
        document = f;
        uiDocument = new UIDocument(f);
        viewModel = t;
        defaultModePanel = new LineScatterIoC.Entities.RevitWindowNS.MVVM.UserControls.Panels.DefaultModePanel();
        highlightViewModel = new HighlightViewModel(t);
        defaultModePanel.DataContext = highlightViewModel;
        selectAssemblyModePanel = new LineScatterIoC.Entities.RevitWindowNS.MVVM.UserControls.Panels.SelectAssemblyMode.SelectAssemblyModePanel();
        assemblySelectionViewModel = new AssemblySelectionViewModel(f, t);
        selectAssemblyModePanel.DataContext = assemblySelectionViewModel;
    }
}

/// <summary>
/// Creates the export context for a view, using the element filter that the injected provider
/// supplies.
/// </summary>
internal sealed class ExporterFactory : LineScatterIoC.Entities.FindMyHostManagerNS.HostElementsCollectorNS.ExportHostElementCollectorNS.ExporterFactoryNS.IExporterFactory
{
    private readonly ISelectionFilterProvider selectionFilterProvider;
    public ExporterFactory(ISelectionFilterProvider f)
    {
        selectionFilterProvider = f;
    }
    public LineScatterIoC.Entities.FindMyHostManagerNS.HostElementsCollectorNS.ExportHostElementCollectorNS.ExporterInstance Get(View f)
    {
        // The filter is requested again on every call, so a provider that changes its filter
        // affects the next export.
        ElementFilter t = selectionFilterProvider.GetElementFilter();
        // Any View3D gets a PointExportContext, and every other view, such as a plan or a section,
        // gets a ViewExportContext. Both contexts work on the view's own document.
        if (f is View3D)
        {
            return new PointExportContext(f.Document, t);
        }
        return new ViewExportContext(f.Document, t);
    }
}

internal sealed partial class SketchViewModel : INotifyPropertyChanged
{
    private readonly Document document;
    private readonly ScatterViewModel viewModel;
    public SketchViewModel(Document f, ScatterViewModel t)
    {
        document = f;
        viewModel = t;
        // The command wraps EditSketch and has no predicate, so it is always executable.
        EditSketchCommand = new DelegateCommand(EditSketch);
    }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private DelegateCommand editSketchCommand;
    public event PropertyChangedEventHandler PropertyChanged;
    public DelegateCommand EditSketchCommand
    {
        get
        {
            return editSketchCommand;
        }
        set
        {
            editSketchCommand = value;
        }
    }
}

/// <summary>
/// Lists the Revit element classes and the built-in category that count as hosts. The filter field
/// starts as null.
/// </summary>
internal sealed class HostElementFilter : ISelectionFilterProvider
{
    private ElementFilter filter;
    private System.Guid hostGuid = new("$100765;e9893;c5a7d;d9cc3;eeece;fdcdb;101ebe;11b968;");
    public HostElementFilter() { }
    /// <summary>
    /// Six classes: topography surfaces, ceilings, roofs through RoofBase, floors, stairs and
    /// toposolids.
    /// </summary>
    private static IList<System.Type> hostTypes = new System.Collections.Generic.List<System.Type>()
    {
        typeof(Autodesk.Revit.DB.Architecture.TopographySurface),
        typeof(Autodesk.Revit.DB.Ceiling),
        typeof(Autodesk.Revit.DB.RoofBase),
        typeof(Autodesk.Revit.DB.Floor),
        typeof(Autodesk.Revit.DB.Architecture.Stairs),
        typeof(Autodesk.Revit.DB.Toposolid)
    };
    /// <summary>
    /// Topography is also listed by category, as the single entry OST_Topography.
    /// </summary>
    private static IList<BuiltInCategory> hostCategories = new System.Collections.Generic.List<BuiltInCategory>()
    {
        BuiltInCategory.OST_Topography
    };
}

/// <summary>
/// Adapts a delegate to WPF's ICommand. A missing predicate makes the command always executable.
/// Change notifications come from CommandManager.RequerySuggested and are never raised by the
/// command itself.
/// </summary>
internal sealed class DelegateCommand : ICommand
{
    private readonly System.Action<object> execute;
    private readonly System.Func<object, bool> canExecute;
    public DelegateCommand(System.Action<object> f, System.Func<object, bool> t = null)
    {
        execute = f;
        canExecute = t;
    }
    public event EventHandler CanExecuteChanged
    {
        add
        {
            // Subscribing passes straight to CommandManager, so WPF re-evaluates CanExecute
            // whenever it raises RequerySuggested, for example after input or focus changes.
            CommandManager.RequerySuggested += value;
        }
        remove
        {
            CommandManager.RequerySuggested -= value;
        }
    }
    public bool CanExecute(object f)
    {
        bool t = canExecute == null || canExecute(f);
        return t;
    }
    public void Execute(object f)
    {
        execute(f);
    }
}

internal static class CurveLoopBuilder
{
    private static System.Double tolerance = 0.001;
}

internal sealed partial class ViewOrientationState
{
    /// <summary>
    /// uiView, points and orientation are readonly, so only a constructor or initializer can set
    /// them. orientationState and view can change afterwards.
    /// </summary>
    private readonly UIView uiView;
    private readonly IList<XYZ> points;
    private readonly ViewOrientation3D orientation;
    private OrientationState orientationState;
    private View view;
}

internal sealed class AlignmentController : IElementOffsetter
{
    /// <summary>
    /// Both dependencies come from the caller; this class creates neither of them.
    /// </summary>
    private readonly IViewReferenceSource viewReferenceSource;
    private readonly LineScatterIoC.Entities.FindMyHostManagerNS.SurfaceAlignerNS.ISurfaceAligner surfaceAligner;
    public AlignmentController(IViewReferenceSource f, LineScatterIoC.Entities.FindMyHostManagerNS.SurfaceAlignerNS.ISurfaceAligner t)
    {
        viewReferenceSource = f;
        surfaceAligner = t;
    }
}

internal sealed partial class SurfaceAligner : LineScatterIoC.Entities.FindMyHostManagerNS.SurfaceAlignerNS.ISurfaceAligner
{
    private Document document;
    private List<ElementId> alignedIds;
    /// <summary>
    /// Reset to false at the start of every Align call, so IsMessagePostingNeeded reports only on
    /// the most recent run.
    /// </summary>
    private bool isMessagePostingNeeded;
    /// <summary>
    /// Nullable, so null keeps "no offset stored" distinct from an offset of zero.
    /// </summary>
    private double? lastOffset;
    public SurfaceAligner() { }
    public void Align(Document f, System.Collections.Generic.IEnumerable<Element> t, System.Collections.Generic.IEnumerable<Reference> x, double y)
    {
        document = f;
        isMessagePostingNeeded = false;
        // A fresh list for each call, so ids from a previous Align are dropped.
        alignedIds = new System.Collections.Generic.List<ElementId>();
        Transaction @as = new Transaction(document);
        // A transaction is started only when the document is not yet modifiable. If the caller
        // already has a transaction open, the changes go into that outer transaction and this
        // method neither commits nor rolls back.
        bool @do = !document.IsModifiable;
        if (@do)
        {
            @as.Start("$278;64;69;6a;6a;7e;32;47;1d;21;68;4a;10;17;");
        }
        // PrepareTransaction receives the transaction whether or not it was started.
        PrepareTransaction(@as);
        bool by = AlignElements(t, x, y);
        // Checking HasStarted ties commit or rollback to the transaction's real state. A false
        // result from AlignElements then undoes everything done inside it.
        bool @if = @as.HasStarted();
        if (@if)
        {
            bool @in = by;
            if (@in)
            {
                @as.Commit();
            }
            else
            {
                @as.RollBack();
            }
        }
    }
    /// <summary>
    /// Reflects only the latest Align call, so read it after Align returns.
    /// </summary>
    public bool IsMessagePostingNeeded()
    {
        return isMessagePostingNeeded;
    }
}

/// <summary>
/// Static values that any code can read or overwrite. None of them is readonly, so a change made
/// anywhere is seen everywhere. lastRequest starts as Accepted.
/// </summary>
internal static class DrawingDefaults
{
    public static FillPatternElement FillPattern;
    private static Autodesk.Revit.UI.ExternalEventRequest lastRequest = Autodesk.Revit.UI.ExternalEventRequest.Accepted;
    public static System.Drawing.Size IconSize = new(50, 50);
    public static long DefaultElementId = (long)-2;
    /// <summary>
    /// One dictionary for the whole process, keyed only by ElementId.
    /// </summary>
    public static Dictionary<ElementId, System.Double> ScaleByElement = new();
    public static (Autodesk.Revit.DB.Color, GraphicsStyle) ColorAndStyle;
    public static Autodesk.Revit.DB.Color BlueColor = new((byte)0, (byte)59, (byte)189);
    public static System.Int32 Year = 2024;
}

internal sealed class ElementSelector
{
    private readonly Document document;
    private readonly ScatterViewModel viewModel;
    public ElementSelector(Document f, ScatterViewModel t)
    {
        document = f;
        viewModel = t;
    }
}

/// <summary>
/// Typed version of DelegateCommand: the object parameter is cast to T before it reaches either
/// delegate.
/// </summary>
internal sealed class RelayCommand<T> : ICommand
{
    private readonly Predicate<T> canExecute;
    private readonly System.Action<T> execute;
    /// <summary>
    /// Passes a null predicate, so the command is always executable.
    /// </summary>
    public RelayCommand(System.Action<T> f)
        : this(f, default(Predicate<T>))
    {
    }
    public RelayCommand(System.Action<T> f, Predicate<T> t)
    {
        // A null action throws at construction, so Execute can call it without a check.
        bool x = f == null;
        if (x)
        {
            throw new System.ArgumentNullException("$2141;1c;2b;15;35;26;2;30;47;");
        }
        execute = f;
        canExecute = t;
    }
    public bool CanExecute(object f)
    {
        // With no predicate, the parameter is never cast and the result is true. Otherwise the
        // cast comes first: with T as int, a string parameter throws InvalidCastException and a
        // null one throws NullReferenceException.
        bool t = canExecute == null || canExecute((T)f);
        return t;
    }
    public void Execute(object f)
    {
        execute((T)f);
    }
    public event EventHandler CanExecuteChanged
    {
        add
        {
            CommandManager.RequerySuggested += value;
        }
        remove
        {
            CommandManager.RequerySuggested -= value;
        }
    }
}

/// <summary>
/// Mutable set of scatter choices with these defaults: regular placement, 20 items, random
/// rotation, no additional angle, no randomizing, zero offset from the level, host search off and
/// assembly creation on.
/// </summary>
internal sealed class ScatterSettings
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool keepRelatedPosition = false;
    public bool KeepRelatedPosition
    {
        get
        {
            return keepRelatedPosition;
        }
        set
        {
            keepRelatedPosition = value;
        }
    }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private System.Collections.Generic.List<ElementId> elementIds = new();
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private FamilySymbol familySymbol = null;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private FamilyInstance familyInstance = null;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Element element = null;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private CurveLoop curveLoop = null;
    private CurveLoop originalCurveLoop = null;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ScatterOptions.ScatterMode placementMethod = ScatterOptions.ScatterMode.Regular;
    public ScatterOptions.ScatterMode PlacementMethod
    {
        get
        {
            return placementMethod;
        }
        set
        {
            placementMethod = value;
        }
    }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private System.Int32 itemCount = 20;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private System.Double distanceBetweenItems = UnitConstants.FeetPerMeter;
    public System.Double DistanceBetweenItems
    {
        get
        {
            return distanceBetweenItems;
        }
        set
        {
            distanceBetweenItems = value;
        }
    }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private System.Boolean flipDirection = false;
    public System.Boolean FlipDirection
    {
        get
        {
            return flipDirection;
        }
        set
        {
            flipDirection = value;
        }
    }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private System.Boolean adaptToPathLength = false;
    public System.Boolean AdaptToPathLength
    {
        get
        {
            return adaptToPathLength;
        }
        set
        {
            adaptToPathLength = value;
        }
    }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ScatterOptions.RotationMode rotateCondition = ScatterOptions.RotationMode.RandomRotation;
    public ScatterOptions.RotationMode RotateCondition
    {
        get
        {
            return rotateCondition;
        }
        set
        {
            rotateCondition = value;
        }
    }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private System.Double additionalAngle = 0d;
    public System.Double AdditionalAngle
    {
        get
        {
            return additionalAngle;
        }
        set
        {
            additionalAngle = value;
        }
    }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private System.Int32 randomizing = 0;
    public System.Int32 Randomizing
    {
        get
        {
            return randomizing;
        }
        set
        {
            randomizing = value;
        }
    }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Level level = null;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private System.Double offsetFromLevel = 0d;
    public System.Double OffsetFromLevel
    {
        get
        {
            return offsetFromLevel;
        }
        set
        {
            offsetFromLevel = value;
        }
    }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private System.Boolean isFindMyHost = false;
    public System.Boolean IsFindMyHost
    {
        get
        {
            return isFindMyHost;
        }
        set
        {
            isFindMyHost = value;
        }
    }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private System.Int32 selectedIndex = 0;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private System.Boolean createAssembly = true;
    public System.Boolean CreateAssembly
    {
        get
        {
            return createAssembly;
        }
        set
        {
            createAssembly = value;
        }
    }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private System.Boolean isModified = false;
}

internal sealed class EditSketchController : IUserControlHost
{
    private readonly Document document;
    private readonly UIDocument uiDocument;
    private readonly ScatterViewModel viewModel;
    private readonly LineScatterIoC.Entities.RevitWindowNS.MVVM.UserControls.Panels.EditSketchMode.EditSketchModePanel editSketchModePanel;
    private readonly DocumentNotifier documentNotifier;
    /// <summary>
    /// Builds the sketch-editing panel and binds it to a DocumentNotifier that wraps the shared
    /// ScatterViewModel. The UIDocument is created from the document passed in.
    /// </summary>
    public EditSketchController(Document f, ScatterViewModel t)
    {
        document = f;
        uiDocument = new UIDocument(f);
        viewModel = t;
        editSketchModePanel = new LineScatterIoC.Entities.RevitWindowNS.MVVM.UserControls.Panels.EditSketchMode.EditSketchModePanel();
        documentNotifier = new DocumentNotifier(t);
        editSketchModePanel.DataContext = documentNotifier;
    }
}

/// <summary>
/// 2D export context that ExporterFactory uses for views that are not 3D. The base class decides,
/// from the ElementId, whether each element is entered. Face edges and silhouettes always proceed.
/// </summary>
internal sealed class ViewExportContext : LineScatterIoC.Entities.FindMyHostManagerNS.HostElementsCollectorNS.ExportHostElementCollectorNS.ExporterInstance, IExportContext2D
{
    public ViewExportContext(Document f, ElementFilter t)
        : base(f, t)
    {
    }
    public RenderNodeAction OnElementBegin2D(ElementNode f)
    {
        // The base class's OnElementAction returns Proceed or Skip for this element.
        RenderNodeAction t = OnElementAction(f.ElementId);
        return t;
    }
    public void OnElementEnd2D(ElementNode f)
    {
    }
    public RenderNodeAction OnFaceEdge2D(FaceEdgeNode f)
    {
        return RenderNodeAction.Proceed;
    }
    public RenderNodeAction OnFaceSilhouette2D(FaceSilhouetteNode f)
    {
        return RenderNodeAction.Proceed;
    }
}

internal static class UnitConstants
{
    /// <summary>
    /// 1/304.8, which is one millimetre in feet.
    /// </summary>
    public static System.Double FeetPerMillimeter = 0.0032808398950131233;
    public static System.Double DefaultSpacing = 0.0026;
    public static System.Double DefaultScale = 1d;
    public static System.Int32 DefaultSegments = 6;
    public static System.Double Tolerance = 1e-06;
    public static System.Double SmallOffset = 0.1;
    /// <summary>
    /// One metre in feet, rounded to five decimals.
    /// </summary>
    public static System.Double FeetPerMeter = 3.28084;
}

internal sealed class LabelProvider
{
    public LabelProvider() { }
}

/// <summary>
/// Keeps the visitor it is given. The constructor does not set the element ids, the elements or the
/// document, so they start as null.
/// </summary>
internal sealed class PlacementRecord : IElementBuilder
{
    private readonly IElementVisitor visitor;
    private ElementId firstElementId;
    private ElementId secondElementId;
    private ElementId thirdElementId;
    private Document document;
    private Element firstElement;
    private Element secondElement;
    public PlacementRecord(IElementVisitor f)
    {
        visitor = f;
    }
}
