/*
 * Supports interactive curve sketching in Revit and groups several small types.
 * CurveSelectionFilter4 uses the pick-hover callback to build preview curves. It takes the fixed
 * start point and the hovered point, adds the offset and both-side settings from ValueProvider,
 * and raises PreviewDrawAction with the curves. CurveTypeMappings builds two lookup dictionaries
 * from one table of string keys and enum values. ViewNavigatorState captures a view's zoom or 3D
 * orientation in Save so that a later Restore can put it back. The other classes hold
 * collaborators or parameters, plus two small selection and equality helpers.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using CurveDrawerNS.Entities.Common.XYZComparerNS;
using CurveDrawerNS.Misc;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Acts as a selection filter mainly for its side effect: each hover over a reference can trigger a
/// live curve preview, and every reference is accepted.
/// </summary>
internal sealed class CurveSelectionFilter4 : ISelectionFilter
{
    /// <summary>
    /// Anchor of the curve being drawn; it may be null, in which case only the hovered point goes
    /// into the curve definition.
    /// </summary>
    private readonly XYZ startPoint;

    private readonly Autodesk.Revit.DB.Document document;

    private readonly Autodesk.Revit.UI.UIDocument uiDocument;

    /// <summary>
    /// Hovered point from the previous call that passed the duplicate check; it lets repeated
    /// callbacks at nearly the same spot skip rebuilding the preview.
    /// </summary>
    private XYZ lastPoint;

    private readonly EnvCurveType curveType;

    private readonly Transform transform;

    private readonly ValueProvider valueProvider;

    /// <summary>
    /// Returned as-is by AllowElement, so element picking is switched on or off only through this
    /// flag.
    /// </summary>
    private bool allowElements;

    /// <summary>
    /// Receives the non-null preview curves and the offset used to build them, so a listener can
    /// draw them with the matching offset.
    /// </summary>
    public event Action<IList<Curve>, double?> PreviewDrawAction;

    public bool AllowElement(Element elem)
    {
        bool y = allowElements;
        return y;
    }

    /// <summary>
    /// Always returns true, so picking is never blocked here. Any changes affect only whether and
    /// how the preview is rebuilt.
    /// </summary>
    public bool AllowReference(Reference reference, XYZ position)
    {
        XYZ xYZ = reference.GlobalPoint;
        // A point closer than the fixed threshold to the last handled point counts as the same
        // hover, so no new preview is made. On the first call lastPoint is null, so the check is
        // skipped.
        bool isSameAsLast = lastPoint != null && lastPoint.DistanceTo(xYZ) < 0.0032808398950131233;
        if (isSameAsLast)
        {
            return true;
        }

        // lastPoint is updated before the start-point check, so a hover near the start is also
        // remembered and is not handled again on the next nearby callback.
        lastPoint = xYZ;
        // A hovered point almost on the start point would give a degenerate curve, so no preview
        // is raised. The previously drawn preview stays as it was.
        if (startPoint != null && xYZ.DistanceTo(startPoint) < 0.0032808398950131233)
        {
            return true;
        }

        // The offset is read on every rebuild, so a change in ValueProvider shows up on the next
        // hover without recreating the filter.
        double? num = valueProvider.GetOffsetValue();
        // Null entries are dropped from the point list. With a start point at A and a hover at B,
        // the definition gets [A, B]; with no start point it gets [B] only.
        IList<Curve> list = new CurveDefinition(new List<XYZ> { startPoint, xYZ }.Where((XYZ z) => z != null).ToList(), curveType, transform, num, valueProvider.IsDoBothSide()).Create();
        // Curve creation can yield null entries, so these are removed before the list reaches
        // listeners.
        List<Curve> list2 = list.Where((Curve z) => z != null).ToList();
        // The null-conditional call means that with no subscriber the curves are built and then
        // discarded.
        this.PreviewDrawAction?.Invoke(list2, num);
        return true;
    }
}

internal sealed class PointComparerCurveOperations : ICurveOperations
{
    private readonly CurveIndexProvider indexProvider;

    private readonly CurveDrawerNS.Entities.Common.XYZComparerNS.IRTreeXYZComparer pointComparer;

    private Autodesk.Revit.DB.Document document;

    /// <summary>
    /// Only stores the two collaborators it is given.
    /// </summary>
    public PointComparerCurveOperations(CurveIndexProvider indexProvider, CurveDrawerNS.Entities.Common.XYZComparerNS.IRTreeXYZComparer pointComparer)
    {
        this.indexProvider = indexProvider;
        this.pointComparer = pointComparer;
    }
}

internal sealed class OperationFactory : IOperationFactory
{
    private readonly SketchDrawer sketchDrawer;

    private readonly CurveCreator curveCreator;

    private readonly ElementCache elementCache;

    private readonly TransactionRunner transactionRunner;

    private readonly DrawingRules drawingRules;

    private readonly CurveEventSource curveEventSource;

    private Autodesk.Revit.UI.UIDocument uiDocument;

    private Autodesk.Revit.DB.Document document;

    /// <summary>
    /// Only stores the given collaborators. The uiDocument and document fields are not set here.
    /// </summary>
    public OperationFactory(SketchDrawer sketchDrawer, CurveCreator curveCreator, ElementCache elementCache, TransactionRunner transactionRunner, DrawingRules drawingRules, CurveEventSource curveEventSource)
    {
        this.sketchDrawer = sketchDrawer;
        this.curveCreator = curveCreator;
        this.elementCache = elementCache;
        this.transactionRunner = transactionRunner;
        this.drawingRules = drawingRules;
        this.curveEventSource = curveEventSource;
    }
}

internal sealed class CurveSketchEditor : EnvCurveEditorBase
{
    private readonly Autodesk.Revit.UI.UIApplication uiApplication;

    private readonly ValueProvider valueProvider;

    private readonly Autodesk.Revit.UI.Selection.Selection selection;

    private readonly CurveProcessor curveProcessor;

    private readonly DrawerContext drawerContext;

    private readonly SelectionHandler selectionHandler;

    private readonly PreviewManager previewManager;

    private readonly ShortcutHandler shortcutHandler;

    private readonly PointPicker pointPicker;

    private bool isRunning;

    private readonly SketchStateBase sketchState;

    private readonly ModeController modeController;

    private readonly Autodesk.Revit.UI.UIDocument uiDocument;

    private readonly Autodesk.Revit.DB.Document document;

    private readonly ElementCache elementCache;

    private readonly DrawingRules drawingRules;

    private readonly TransactionRunner transactionRunner;

    private readonly CurveEventSource curveEventSource;

    private readonly ClipboardHandler clipboardHandler;

    private readonly CommandRouter commandRouter;

    private readonly LanguageProvider languageProvider;
}

internal sealed class CurveNavigationController : EnvCurveEditorBase
{
    private readonly SketchDrawer sketchDrawer;

    private readonly Autodesk.Revit.UI.Selection.Selection selection;

    private readonly Autodesk.Revit.DB.Document document;

    private readonly bool optionEnabled;

    private readonly Autodesk.Revit.UI.UIApplication uiApplication;

    private readonly ValueProvider valueProvider;

    private Autodesk.Revit.DB.XYZ basePoint;

    private readonly TransactionRunner transactionRunner;

    private readonly ElementCache elementCache;

    private readonly CommandRouter commandRouter;

    private readonly GeometryHelper geometryHelper;

    private readonly PointPicker pointPicker;

    private readonly SketchStateBase sketchState;

    private readonly ModeController modeController;

    private readonly CurveDrawerNS.Entities.Common.ViewNavigatorNS.IViewNavigator viewNavigator;

    private readonly OptionsProvider optionsProvider;

    private IList<ElementId> selectedIds;

    private readonly DrawingRules drawingRules;

    private readonly CurveEventSource curveEventSource;

    private readonly SketchCommandBase sketchCommand;

    private readonly LanguageProvider languageProvider;
}

internal sealed class DefaultCurveOperation : UnitSettings
{
}

internal sealed class DefaultCurveSelection : CurveSelectionBase
{
}

internal sealed class CurveTypeMappings
{
    /// <summary>
    /// Maps each string key to its enum value; filled once in the constructor from mappings.
    /// </summary>
    private readonly Dictionary<string, object> keyToValue;

    /// <summary>
    /// Reverse lookup from enum value to string key. The values are boxed enums, and a boxed enum
    /// equals another only when both its type and its value match. So an EnvCurveType value and a
    /// ModifyType value with the same number are still different keys.
    /// </summary>
    private readonly Dictionary<object, string> valueToKey;

    /// <summary>
    /// Each string key and each enum value must appear only once, because both dictionaries are
    /// built from this list and ToDictionary throws ArgumentException on a duplicate key.
    /// </summary>
    private IList<(string, object)> mappings = new List<(string, object)> {
    ("ee68b590", EnvCurveType.Line),
    ("052e4558", EnvCurveType.Rectangle),
    ("052e4f8c", EnvCurveType.Circle),
    ("ee679894", EnvCurveType.ArcByThreePoints),
    ("0f539ab1", EnvCurveType.ArcByTangent),
    ("ee6787fad", EnvCurveType.LineFillet),
    ("0f539014e", EnvCurveType.Nurb),
    ("0f539dd6", EnvCurveType.Ellipse),
    ("052e5a5b", EnvCurveType.PartialEllipse),
    ("ee684ba8", EnvCurveType.FromReference),
    ("ee683c1b", ModifyType.Offset),
    ("0f539003f", ModifyType.MirrorByPicking),
    ("ee684b2e", ModifyType.MirrorByDrawing),
    ("0f5384b9c", ModifyType.Move),
    ("ee6787f0d", ModifyType.TrimExtendBoth),
    ("052e65fe", ModifyType.Split),
    ("ee681720", ModifyType.Copy),
    ("ee684a11", ModifyType.TrimExtend),
    ("052e6674", ModifyType.Delete),
    ("052e49dee", ModifyType.FinishSketch),
    ("052e5602", ModifyType.CancelSketch),
    ("052e53d1", ModifyType.Selection),
    ("052e50e9", ModifyType.Paste),
    ("0f538f089", ModifyType.PasteAlignedToLevels),
    ("ee683428", ModifyType.PasteToSelectedViews),
    ("052e55c4", ModifyType.PasteToCurrentView),
    ("052e5c31f", ModifyType.PasteToSamePlace),
    ("052e5ca2f", ModifyType.PasteToPickedLevel),
    ("ee6856a8", ModifyType.CutToClipboard),
    ("ee685ac8", ModifyType.CopyToClipboard),
    ("8764534a", ModifyType.Rotate),
    ("052e497ba", ModifyType.Align)
};

    public CurveTypeMappings()
    {
        // Builds both directions from the same list, so each lookup is the inverse of the other as
        // long as no entry repeats.
        keyToValue = mappings.ToDictionary(at => at.Item1, at => at.Item2);
        valueToKey = mappings.ToDictionary(at => at.Item2, at => at.Item1);
    }
}

internal sealed partial class ViewChangeTracker : SettingsStore2
{
    private readonly DialogEventSource dialogEventSource;

    private readonly MouseEventSource mouseEventSource;

    private readonly ViewEventSource viewEventSource;

    private readonly SketchStateBase sketchState;

    private readonly ValueProvider valueProvider;

    private long lastTick;

    /// <summary>
    /// Shared lock object created with the instance, for any code of this class that synchronises
    /// on it.
    /// </summary>
    private object syncRoot = new object();

    private Autodesk.Revit.UI.UIView activeUiView;

    private bool isTracking;

    /// <summary>
    /// Nullable, so the tracker can hold "no position stored" apart from any real screen point.
    /// </summary>
    private System.Drawing.Point? lastMousePosition;

    public ViewChangeTracker(DialogEventSource dialogEventSource, MouseEventSource mouseEventSource, ViewEventSource viewEventSource, SketchStateBase sketchState, ValueProvider valueProvider)
    {
        this.dialogEventSource = dialogEventSource;
        this.mouseEventSource = mouseEventSource;
        this.viewEventSource = viewEventSource;
        this.sketchState = sketchState;
        this.valueProvider = valueProvider;
        // The fields are assigned before these handlers are registered. A handler that runs as
        // soon as it is registered therefore sees every dependency already set.
        this.dialogEventSource.SetShowDlgEventHandlerDelegate(OnShowDialog);
        this.mouseEventSource.SetOnScreenMouseMovedHandlerDelegate(OnScreenMouseMoved);
    }
}

internal sealed partial class ViewNavigatorState : CurveDrawerNS.Entities.Common.ViewNavigatorNS.IViewNavigator
{
    private Autodesk.Revit.UI.UIView uiView;

    /// <summary>
    /// Used only when the saved view is two-dimensional; Save fills it through SaveZoomCorners.
    /// </summary>
    private System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> zoomCorners;

    /// <summary>
    /// Used only when the saved view is three-dimensional; Save fills it through SaveOrientation.
    /// </summary>
    private Autodesk.Revit.DB.ViewOrientation3D orientation;

    private ViewKind viewKind;

    private Autodesk.Revit.DB.View activeView;

    public void Save(Autodesk.Revit.UI.UIDocument uiDocument)
    {
        // The active graphical view is recorded so that the state refers to the view that was on
        // screen at Save time.
        activeView = uiDocument.ActiveGraphicalView;
        viewKind = GetViewKind(activeView);
        // Only the two listed kinds store anything. For any other kind, Save records the view and
        // its kind but no zoom or orientation data.
        switch (viewKind)
        {
        case ViewKind.ThreeDimensional:
            // The ThreeDimensional case relies on the view being a View3D. If the as cast fails,
            // SaveOrientation receives null.
            SaveOrientation(activeView as Autodesk.Revit.DB.View3D, uiDocument);
            break;
        case ViewKind.TwoDimensional:
            SaveZoomCorners(uiDocument);
            break;
        }
    }

    /// <summary>
    /// Uses the viewKind from the latest Save, so Save must run first. A kind outside the two cases
    /// makes Restore do nothing.
    /// </summary>
    public void Restore()
    {
        switch (viewKind)
        {
        case ViewKind.ThreeDimensional:
            RestoreOrientation();
            break;
        case ViewKind.TwoDimensional:
            RestoreZoomCorners();
            break;
        }
    }
}

internal sealed class ElementIdCollection
{
    public ElementIdSource Source { get; }

    public System.Collections.Generic.IList<Autodesk.Revit.DB.ElementId> ElementIds { get; }

    public ElementIdCollection(ElementIdSource source, System.Collections.Generic.IList<Autodesk.Revit.DB.ElementId> elementIds)
    {
        Source = source;
        ElementIds = elementIds;
    }

    /// <summary>
    /// Gives the collection an empty list, so ElementIds is never null when this overload is used.
    /// </summary>
    public ElementIdCollection(ElementIdSource source) : this(source, new System.Collections.Generic.List<Autodesk.Revit.DB.ElementId>())
    {
    }
}

internal sealed class ElementCollector : IElementCollector
{
    private Autodesk.Revit.DB.Document document;

    /// <summary>
    /// Keyed by ElementId, so each id can have at most one CurveSpatialIndex.
    /// </summary>
    private System.Collections.Generic.Dictionary<Autodesk.Revit.DB.ElementId, CurveSpatialIndex> spatialIndexes;

    private System.Threading.CancellationTokenSource cancellationSource;
}

internal sealed class ReferenceEqualityComparer : System.Collections.Generic.IEqualityComparer<Autodesk.Revit.DB.Reference>
{
    private readonly CurveDrawerNS.Entities.PreviewCurveDrawerNS.DrawersNS.PreviewDrawerInstanceFactoryNS.Instances.ReferencePerviewDrawerNS.ReferenceComparerNS.IReferenceComparer referenceComparer;

    /// <summary>
    /// Equality is left fully to referenceComparer, so two different Reference objects count as
    /// equal whenever that comparer says so.
    /// </summary>
    public bool Equals(Autodesk.Revit.DB.Reference x, Autodesk.Revit.DB.Reference y)
    {
        bool num = referenceComparer.Compare(x, y);
        return num;
    }

    /// <summary>
    /// Every reference gets the same hash, so references the comparer treats as equal also share a
    /// hash code. Hash-based collections then settle membership through Equals alone.
    /// </summary>
    public int GetHashCode(Autodesk.Revit.DB.Reference obj)
    {
        return 1;
    }
}

internal sealed class CurvePairSequence
{
    private int position;

    private readonly System.Collections.Generic.IList<(System.Collections.Generic.IList<Autodesk.Revit.DB.Curve>, System.Collections.Generic.IList<Autodesk.Revit.DB.Curve>)> curvePairs;

    public CurvePairSequence(System.Collections.Generic.IList<(System.Collections.Generic.IList<Autodesk.Revit.DB.Curve>, System.Collections.Generic.IList<Autodesk.Revit.DB.Curve>)> curvePairs)
    {
        this.curvePairs = curvePairs;
        // Starting at -1 puts the cursor before the first pair, so one step forward reaches index
        // 0 of curvePairs.
        position = -1;
    }
}

internal sealed class CurveAlignmentOperation : CurveToolBase
{
    private Autodesk.Revit.DB.Curve curve;

    private readonly Autodesk.Revit.UI.Selection.Selection selection;

    private readonly SketchStateBase sketchState;

    private readonly Autodesk.Revit.DB.Document document;

    private readonly Autodesk.Revit.UI.UIApplication uiApplication;

    private CurveEndpoints endpoints;

    private readonly SketchDrawer sketchDrawer;

    private readonly DrawingOptions drawingOptions;

    private readonly ValueProvider valueProvider;

    private readonly ElementCache elementCache;

    private readonly GeometryHelper geometryHelper;

    private readonly CommandRouter commandRouter;

    private readonly PointPicker pointPicker;

    private readonly CurveEventSource curveEventSource;

    private readonly SketchCommandBase sketchCommand;

    private readonly CurveDrawerNS.Entities.Common.ViewNavigatorNS.IViewNavigator viewNavigator;

    private readonly SettingsStore2 settingsStore;
}

internal sealed class EmptyDelegateCache
{
}

internal static class CurveConstants
{
    /// <summary>
    /// Private and not readonly, so only members of this class can read or change it.
    /// </summary>
    private static double Tolerance = 0.001;
}

internal sealed class LineOperationHelper
{
    private readonly CurveCreator curveCreator;

    public Autodesk.Revit.DB.XYZ FirstPoint { get; }

    public Autodesk.Revit.DB.XYZ SecondPoint { get; }
}

internal sealed class CurveMoveParameters
{
    private readonly Autodesk.Revit.DB.XYZ startPoint;

    private readonly Autodesk.Revit.DB.XYZ endPoint;

    private readonly Autodesk.Revit.DB.Transform transform;

    /// <summary>
    /// Nullable, so a missing offset is stored as null rather than as zero.
    /// </summary>
    private readonly double? firstOffset;

    private readonly double? secondOffset;

    /// <summary>
    /// Only stores the given values; the points, transform and offsets are kept as passed.
    /// </summary>
    public CurveMoveParameters(Autodesk.Revit.DB.XYZ startPoint, Autodesk.Revit.DB.XYZ endPoint, Autodesk.Revit.DB.Transform transform, double? firstOffset, double? secondOffset)
    {
        this.startPoint = startPoint;
        this.endPoint = endPoint;
        this.transform = transform;
        this.firstOffset = firstOffset;
        this.secondOffset = secondOffset;
    }
}

internal sealed class CurveTrimOperation : CurveToolBase
{
    private readonly Autodesk.Revit.UI.UIApplication uiApplication;

    private Autodesk.Revit.DB.Curve curve;

    private readonly Autodesk.Revit.UI.Selection.Selection selection;

    private readonly Autodesk.Revit.DB.Document document;

    private readonly DrawerContext drawerContext;

    private readonly SketchDrawer sketchDrawer;

    private readonly ValueProvider valueProvider;

    private readonly SketchStateBase sketchState;

    private readonly DrawingOptions drawingOptions;

    private readonly ElementCache elementCache;

    private readonly GeometryHelper geometryHelper;

    private readonly CommandRouter commandRouter;

    private readonly PointPicker pointPicker;

    private readonly CurveEventSource curveEventSource;

    private readonly SettingsStore2 settingsStore;

    private readonly LanguageProvider languageProvider;
}

internal sealed class CurvePointOperation : CurveToolBase2
{
}

internal sealed class ReferenceFilterOperation : ReferenceOperationBase
{
    private readonly CurveDrawerNS.Entities.PreviewCurveDrawerNS.DrawersNS.PreviewDrawerInstanceFactoryNS.Instances.ReferencePerviewDrawerNS.ReferenceComparerNS.IReferenceComparer referenceComparer;

    private readonly Autodesk.Revit.DB.LogicalOrFilter categoryFilter;
}

internal sealed class CurveEditOperation : CurveToolBase
{
    private readonly Autodesk.Revit.DB.Document document;

    private readonly Autodesk.Revit.UI.Selection.Selection selection;

    private readonly Autodesk.Revit.UI.UIApplication uiApplication;

    private readonly SketchStateBase sketchState;

    private CurveEndpoints endpoints;

    private readonly CurveDrawerNS.Misc.EnvCurveType curveType;

    private readonly DrawingOptions drawingOptions;

    private System.Collections.Generic.IList<Autodesk.Revit.DB.Curve> curves;

    private readonly SketchDrawer sketchDrawer;

    private readonly ValueProvider valueProvider;

    private readonly CommandRouter commandRouter;

    private readonly PointPicker pointPicker;

    private readonly GeometryHelper geometryHelper;

    private readonly CurveEventSource curveEventSource;

    private readonly SketchCommandBase sketchCommand;

    private readonly CurveDrawerNS.Entities.Common.ViewNavigatorNS.IViewNavigator viewNavigator;

    private readonly SettingsStore2 settingsStore;

    /// <summary>
    /// Nullable, so "no offset" stays separate from an offset of zero.
    /// </summary>
    private System.Nullable<double> offset;
}

internal sealed partial class CurveElementSelectionFilter : Autodesk.Revit.UI.Selection.ISelectionFilter
{
    private readonly Autodesk.Revit.UI.UIApplication uiApplication;

    private readonly bool allowLinked;

    private readonly ElementFilter2 elementFilter;

    private readonly Autodesk.Revit.DB.Document document;

    private readonly ElementCache elementCache;

    /// <summary>
    /// Acceptance is left entirely to elementFilter.
    /// </summary>
    public bool AllowElement(Autodesk.Revit.DB.Element elem)
    {
        bool allowed = elementFilter.IsAllowed(elem);
        return allowed;
    }

    public bool AllowReference(Autodesk.Revit.DB.Reference reference, Autodesk.Revit.DB.XYZ position)
    {
        // The curve is looked up in elementCache rather than read from the reference directly.
        Autodesk.Revit.DB.Curve curve = elementCache.GetCurve(reference);
        // A reference with no cached curve is rejected before IsCurveAllowed runs, so that method
        // never receives null from here.
        bool isMissing = curve == null;
        bool allowed;
        if (isMissing)
        {
            allowed = false;
        }
        else
        {
            allowed = IsCurveAllowed(curve);
        }

        return allowed;
    }
}

internal sealed class CurveRemoveOperation : CurveOperationBase
{
    private Autodesk.Revit.DB.Document document;

    private readonly TransactionRunner transactionRunner;

    private readonly ElementCache elementCache;

    private readonly CurveDeleter curveDeleter;

    private readonly CurveEventSource curveEventSource;
}
