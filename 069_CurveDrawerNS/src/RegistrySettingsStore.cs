/*
 * Stores two per-user values under the current-user registry hive and supplies Revit selection
 * filters and comparison helpers for picked curves. The writers open or create each key level in
 * turn and write to the innermost one, while the readers fall back to defaults when any level is
 * missing. The selection filters decide which elements and references a pick may hit: by curve end
 * points, by a single line-like curve, or by building snap curves from the hovered point. Elements
 * can be tagged with an empty extensible storage entity and later recognised by a filter on the
 * same schema.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CurveDrawerNS.Entities.RegistryManagerNS;
using CurveDrawerNS.Entities.Storages.InSketchModeMarkStorageNS;
using CurveDrawerNS.Misc;
using CurveDrawerNS.Utils;
using RevitWPFConnector.Model.Common.Templates;
using Point = System.Drawing.Point;

/// <summary>
/// Keeps per-user snapshot settings under HKCU\Software\DalsaZo\CurveDrawer. Writes quietly do
/// nothing if a key can't be opened or created.
/// </summary>
internal sealed class RegistrySettingsStore : IRegistryManager
{
    public RegistrySettingsStore() { }

    public void SavePath(string path)
    {
        var cu=Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software", true);

        if (cu == null)
            return;

        var software = cu.OpenSubKey("DalsaZo", true);

        if (software == null)
        {
            // The key returned by CreateSubKey is discarded and the key is reopened writable; if
            // it is still null, the method returns without writing.
            cu.CreateSubKey("DalsaZo");
            software = cu.OpenSubKey("DalsaZo", true);
        }

        if (software == null)
            return;

        var curveDrawer = software.OpenSubKey("CurveDrawer", true);

        if (curveDrawer == null)
        {
            software.CreateSubKey("CurveDrawer");
            curveDrawer = software.OpenSubKey("CurveDrawer", true);
        }

        curveDrawer?.SetValue("SnapShotPath", path);
    }

    public string GetPath()
    {
        var software = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software")
            ?.OpenSubKey("DalsaZo");
        var curveDrawer = software?.OpenSubKey("CurveDrawer");
        var value = curveDrawer?.GetValue("SnapShotPath");
        // A missing value and a non-string value both come back as an empty string, never null.
        return value as string ?? string.Empty;
    }

    public void SaveStatus(bool status)
    {
        var cu = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software", true);

        if (cu == null)
            return;

        var software = cu.OpenSubKey("DalsaZo", true);

        if (software == null)
        {
            cu.CreateSubKey("DalsaZo");
            software = cu.OpenSubKey("DalsaZo", true);
        }

        if (software == null)
            return;

        var curveDrawer = software.OpenSubKey("CurveDrawer", true);

        if (curveDrawer == null)
        {
            software.CreateSubKey("CurveDrawer");
            curveDrawer = software.OpenSubKey("CurveDrawer", true);
        }

        // Stored as the integer 1 or 0, which GetStatus reads back as an int.
        curveDrawer?.SetValue("SnapShotStatus", status ? 1 : 0);
    }

    public bool GetStatus()
    {
        var software = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software")
            ?.OpenSubKey("DalsaZo");
        var curveDrawer = software?.OpenSubKey("CurveDrawer");
        var value = curveDrawer?.GetValue("SnapShotStatus");
        // A missing or non-integer value counts as 1, so GetStatus returns true until false has
        // been saved.
        return (value is int i ? i : 1) != 0;
    }
}

internal sealed partial class CurveSelectionFilter : ISelectionFilter
{
    private readonly Document document;
    private readonly CurveElementChecker curveElementChecker;

    public bool AllowElement(Element x)
    {
        return curveElementChecker.IsCurveElement(x);
    }

    public bool AllowReference(Reference x, XYZ y)
    {
        var capture = new ReferenceCapture();
        capture.reference = x;
        // A reference whose curve can't be resolved is rejected.
        var curve = this.GetCurve(capture.reference);
        if (curve == null)
        {
            return false;
        }

        var endPoints = new[] { curve.GetEndPoint(0), curve.GetEndPoint(1) };

        // Accepted when either end point satisfies IsAtReference; Any stops at the first match.
        return endPoints.Any(capture.IsAtReference);
    }

    private sealed partial class ReferenceCapture
    {
        public Reference reference;
    }
}

internal sealed class BillboardTextTool : CurveShapeBase
{
    private readonly BillboardDragTracker spotDimension;
    public BillboardTextTool(UIApplication uiApplication) : base(uiApplication)
    {
        spotDimension = new BillboardDragTracker(CurveTypeKind.Left);
        spotDimension.SetVisibility(System.Windows.Visibility.Visible);
        spotDimension.SetVisibility(false);
        GetGuiContainer().Add(spotDimension);
        SetEnabled(true);
        curveType = typeof(DraggableBillboardTextModel3D);
    }
}

internal sealed partial class InSketchModeMarkStorage : IInSketchModeMarkStorage
{
    private readonly ExtensibleStorageFilter extensibleStorageFilter;
    private readonly Guid guid = new Guid("CB3DA746-B3DF-45C7-AE59-FE4FE200DBC0");

    public InSketchModeMarkStorage()
    {
        extensibleStorageFilter = new ExtensibleStorageFilter(GetSchemaGuid());
    }
    public void Mark(Element element)
    {
        // A new, empty entity of the schema serves as the mark; SetEntity replaces any entity of
        // the same schema already on the element and, like other document changes, needs an open
        // transaction.
        var entity = new Entity(GetSchema());
        element.SetEntity(entity);
    }

    public bool IsMarked(Element element)
    {
        // An element counts as marked when it carries an entity of the schema whose GUID the
        // filter was built with.
        return extensibleStorageFilter.PassesFilter(element);
    }
}

internal sealed class LinearPreviewTool : CurveShapeBase
{
    private readonly SketchElementView sketchElementView;
    private readonly BillboardDragTracker startDimension;
    private readonly BillboardDragTracker endDimension;

    public LinearPreviewTool(UIApplication uiApplication) : base(uiApplication)
    {
        // The linear-mode sketch view is bound to the main window handle and registered before the
        // Left and Right trackers are added.
        sketchElementView = selectionService.Create(LineMode.Linear, uiApplication.MainWindowHandle);
        viewHelper.SetSelectionProvider(sketchElementView);

        startDimension = new BillboardDragTracker(CurveTypeKind.Left);
        endDimension = new BillboardDragTracker(CurveTypeKind.Right);
        GetGuiContainer().Add(startDimension);
        GetGuiContainer().Add(endDimension);
    }
}

internal sealed class SingleLineSelectionFilter : ISelectionFilter
{
    private readonly CurveLoopBase curveDrawerManager;

    public bool AllowElement(Element x)
    {
        return true;
    }

    public bool AllowReference(Reference x, XYZ y)
    {
        // A reference is rejected if it yields more than one curve; otherwise the first curve must
        // get a non-null result from IsLikeLine.
        var curves = curveDrawerManager.GetCurves(x);
        if (curves.Count > 1)
        {
            return false;
        }

        return GeomUtils.IsLikeLine(curves.FirstOrDefault()) != null;
    }
}

internal sealed partial class MouseInputHandlers : IPointerInput
{
    private JigModel jigModel;
    /// <summary>
    /// Point is the System.Drawing.Point alias, so the move and click callbacks receive integer
    /// coordinates.
    /// </summary>
    private Action<Point> onMove;
    private Action<Point> onClick;
    private Action onEscape;
}


internal sealed class CurveEndpointComparer : IEqualityComparer<Curve>
{
    public bool Equals(Curve x, Curve y)
    {
        var xEndPoints = new[] { x.GetEndPoint(0), x.GetEndPoint(1) };
        var yEndPoints = new[] { y.GetEndPoint(0), y.GetEndPoint(1) };

        // Curves match when both end points agree within 0.00001 in the same or reversed order, so
        // a line from (0,0,0) to (1,0,0) equals one from (1,0,0) to (0,0,0).
        return ((xEndPoints[0].DistanceTo(yEndPoints[0]) < 0.00001) &&
                (xEndPoints[1].DistanceTo(yEndPoints[1]) < 0.00001)) ||
               ((xEndPoints[0].DistanceTo(yEndPoints[1]) < 0.00001) &&
                (xEndPoints[1].DistanceTo(yEndPoints[0]) < 0.00001));
    }

    public int GetHashCode(Curve x)
    {
        // A constant hash puts every curve in one bucket, which keeps curves that are equal under
        // the tolerant, direction-free Equals together; hash lookups then compare against every
        // entry.
        return 1;
    }
}

internal sealed class SnapPointSelectionFilter : ISelectionFilter
{
    private readonly XYZ _lastPickedPointStart;
    private readonly Document _doc;
    private readonly UIDocument uidoc;
    private XYZ tempPoint;
    private readonly EnvCurveType curveType;
    private readonly Transform transform;
    private readonly CurveProvider2 curveDrawerManager;
    private bool canAllowElement;
    private Action<IList<Curve>, double?> onSelected;

    public bool AllowElement(Element x)
    {
        return canAllowElement;
    }

    public bool AllowReference(Reference x, XYZ y)
    {
        var lastSelectedPoints = x.GlobalPoint;
        // A hovered point within the fixed threshold of the last point seen is accepted without
        // rebuilding curves.
        if (tempPoint != null && lastSelectedPoints.DistanceTo(tempPoint) < 0.0032808398950131233)
        {
            return true;
        }

        // tempPoint changes on every call that gets past the check above, so the filter keeps
        // state between hover events.
        tempPoint = lastSelectedPoints;

        if (_lastPickedPointStart != null &&
            lastSelectedPoints.DistanceTo(_lastPickedPointStart) < 0.0032808398950131233)
        {
            return true;
        }

        var cellSize = curveDrawerManager.GetCellsize();
        // A null start point is dropped, so with no start the set holds only the hovered point;
        // the build also uses the curve type, transform, cell size and visible-direction bounding
        // line.
        var res = new CurvePointSet(
            new List<XYZ>() { _lastPickedPointStart, lastSelectedPoints }.Where(c => c != null).ToList(),
            curveType,
            transform, cellSize, curveDrawerManager.GetBoundingLineInVisibleDirection()).CreateCurves();

        var nonNull = res.Where(c => c != null).ToList();
        // The callback receives only non-null curves; AllowReference returns true on every path,
        // so it never rejects a reference.
        onSelected?.Invoke(nonNull, cellSize);
        return true;
    }
}
