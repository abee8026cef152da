/*
 * Runs an interactive point-picking loop in the active view and returns the points that
 * DrawerOptionsStore reports as defining the region. PickPoints first initializes the
 * collaborators and prepares the view. Without options it repeats SelectRegion. With options it
 * may add a hidden, selected DirectShape point, registers a ProjectionDirectContext for preview,
 * and repeats the preview picker. Each loop ends when a pick throws, for example on cancel, or
 * when SelectionProvider.ExitSelectionRegion is true. Picked points are projected along the view
 * direction onto the sketch plane and handed to the store inside their own transaction. After the
 * loop, the points are read and two cleanup transactions run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using VelveRa.Curves;
using VelveRa.Data;
using VelveRa.DirectContext;
using VelveRa.SelectionRegionProviderNS;

internal sealed class SelectionRegionTool : RegionPointPicker
{
    private readonly SelectionFilterBase filterSelectionProvider;
    private readonly DrawerOptionsStore drawerOptionsStore;
    private readonly ISketchPlaneModel sketchPlaneModel;
    private readonly ViewConfigurator viewConfigurator;

    /// <summary>
    /// Set by InitFieldsStart, which PickPoints calls before any other step that reads these
    /// fields.
    /// </summary>
    private UIDocument _uiDoc;
    private Document _doc;
    private ISelectionFilter _selectionFilter;
    private DrawerOptions options;

    /// <summary>
    /// Win32 PostMessage, used by MakeItTopmost to post a key message to the Revit main window.
    /// </summary>
    [DllImport("user32.dll", EntryPoint = "PostMessage")]
    internal static extern bool PostMessage(IntPtr hWnd, uint msg, int wParam, int lParam);

    public SelectionRegionTool(SelectionFilterBase filterSelectionProvider,
        DrawerOptionsStore drawerOptionsStore,
        ISketchPlaneModel sketchPlaneModel,
        ViewConfigurator viewConfigurator)
    {
        this.filterSelectionProvider = filterSelectionProvider;
        this.drawerOptionsStore = drawerOptionsStore;
        this.sketchPlaneModel = sketchPlaneModel;
        this.viewConfigurator = viewConfigurator;
    }

    public IList<XYZ> PickPoints(UIApplication app, DrawerOptions options = null)
    {
        InitFieldsStart(app, options);
        PrepareView();

        if (options == null)
        {
            while (!SelectRegion())
            {
                options?.ActionAfterSelectPoint?.Invoke(CheckSelectMode(), _doc);
            }
        }
        else
        {
            // With a CenteringViewPoint, one transaction creates a generic-model DirectShape
            // holding a point at the origin. The shape is selected and hidden in the active
            // graphical view.
            if (options.CenteringViewPoint != null)
            {
                using (var trans = new Transaction(_doc))
                {
                    trans.Start("Set Point");

                    var centerPointShape = DirectShape.CreateElement(
                        _doc,
                        new ElementId(BuiltInCategory.OST_GenericModel));

                    centerPointShape.SetShape(
                        new List<GeometryObject>() { Point.Create(XYZ.Zero) });

                    _uiDoc.Selection.SetElementIds(new List<ElementId>() { centerPointShape.Id });
                    _uiDoc.ActiveGraphicalView.HideElements(new List<ElementId>() { centerPointShape.Id });

                    trans.Commit();
                }
            }

            var очки = new ProjectionDirectContext(_doc, _doc.ActiveView, options);

            // The context is registered only for the duration of the picking loop and unregistered
            // right after it ends.
            DirectContext3dRegistration.RegisterServer(очки);

            while (!SelectBuildRegionPointCurveWithPointDirectShapePreview())
            {
            }

            DirectContext3dRegistration.UnregisterServer(очки);
        }

        // Read after the loop ends. The result is empty unless the sketch plane model still
        // reports PickState.Active.
        var кривые = CheckSelectMode();
        

        FinishFields();
        DeleteVertexPoints();

        return кривые;
    }

    private IList<XYZ> CheckSelectMode()
    {
        var mode = sketchPlaneModel.GetPickState();

        IList<XYZ> result;
        if (!mode.Equals(PickState.Active))
        {
            result = new List<XYZ>();
        }
        else
        {
            result = drawerOptionsStore.CurvesThatDefineArea();
        }

        return result;
    }

    /// <summary>
    /// Any exception, including the one PickObject throws when the user cancels, counts as finished
    /// and ends the loop.
    /// </summary>
    private bool SelectRegion()
    {
        try
        {
            sketchPlaneModel.SetPickState(PickState.Active);

            var selectedObject = _uiDoc.Selection.PickObject(
                ObjectType.PointOnElement,
                _selectionFilter,
                "Выберите кривую, определяющую грань");

            SetPointDirectShapeWithPlace(selectedObject.GlobalPoint);

            return SelectionProvider.ExitSelectionRegion;
        }
        catch
        {
            return true;
        }
    }


    private bool SelectBuildRegionPointCurveWithPointDirectShapePreview()
    {
        try
        {
            sketchPlaneModel.SetPickState(PickState.Active);

            var selectedObject = _uiDoc.Selection.PickObject(
                ObjectType.PointOnElement,
                _selectionFilter,
                "Выберите кривую, определяющую грань");

            // Projects the picked point along the view direction onto the preview's draw plane. A
            // null result means the direction is parallel to the plane, which ends the loop.
            var point = PlaneLineIntersector.IntersectPlaneLine(
                selectedObject.GlobalPoint,
                ProjectionDirectContext.Instance.View.ViewDirection,
                ProjectionDirectContext.Instance.DrawPlane.Normal,
                ProjectionDirectContext.Instance.DrawPlane.Origin);

            if (point == null) return true;

            ProjectionDirectContext.Instance.ControlPoints.Add(point);

            // The control point is added first, then whatever curves CreateArcsWithFixedRadius
            // returns are appended to the preview's curve list.
            var curves = CurvesCreation.CreateArcsWithFixedRadius(true);
            ProjectionDirectContext.Instance.ContolledCurves.AddRange(curves);

            // The point shape in the store is updated only when DrawDirectShapeLines is set. The
            // preview lists are updated either way.
            if (options.DrawDirectShapeLines)
            {
                SetPointDirectShapeWithPlace(selectedObject.GlobalPoint);
            }

            return SelectionProvider.ExitSelectionRegion;
        }
        catch
        {
            return true;
        }
    }

    /// <summary>
    /// Prompts the user to place an instance of CustomFamilySymbol on the work plane, with a
    /// DocumentChanged handler attached during the prompt. When the prompt ends with an exception,
    /// the recorded instance, if any, supplies the point. If no matching commit happened,
    /// ExitSelectionRegion is set to true. The finally block always detaches the handler, even if
    /// the handler already did so.
    /// </summary>
    private bool PlaceSelectable()
    {
        try
        {
            sketchPlaneModel.SetPickState(PickState.Active);

            _doc.Application.DocumentChanged += OnDocumentChanged;
            // Reset before each prompt so a commit from an earlier prompt cannot count for this
            // one.
            _documentChanged = false;

            UIDocument uiDoc = new UIDocument(_doc);

            try
            {
                uiDoc.PromptForFamilyInstancePlacement(options?.CustomFamilySymbol, new PromptForFamilyInstancePlacementOptions()
                {
                    FaceBasedPlacementType = FaceBasedPlacementType.PlaceOnWorkPlane
                });
            }
            catch (System.Exception)
            {
                if (addedFamilyInstance?.IsValidObject == true)
                    SetPointDirectShapeWithPlace(GetReferencePointPosition(addedFamilyInstance));

                if (_documentChanged == false)
                    SelectionProvider.ExitSelectionRegion = true;
            }


            return SelectionProvider.ExitSelectionRegion;
        }
        catch
        {
            return true;
        }
        finally
        {
            _doc.Application.DocumentChanged -= OnDocumentChanged;
        }
    }

    /// <summary>
    /// Posts one Escape key-down message to the main window. The loop runs amount times, which is
    /// one, and any failure in the call is ignored.
    /// </summary>
    private void MakeItTopmost(UIApplication uiapp)
    {
        const uint WM_KEYDOWN = 0x0100;
        const int VK_ESCAPE = 0x1B;
        int amount = 1;
        int index = 0;

        while (index < amount)
        {
            try { PostMessage(uiapp.MainWindowHandle, WM_KEYDOWN, VK_ESCAPE, 0); }
            catch { }
            index++;
        }
    }

    private bool _documentChanged = false;

    private FamilyInstance addedFamilyInstance = null;

    /// <summary>
    /// Reacts only to committed transactions. It records the instance only when exactly one
    /// modified family instance uses CustomFamilySymbol. It then posts Escape to end the placement
    /// prompt, sets _documentChanged, and detaches itself so later commits are ignored.
    /// </summary>
    private void OnDocumentChanged(object obj, Autodesk.Revit.DB.Events.DocumentChangedEventArgs args)
    {
        if (args.Operation.Equals(Autodesk.Revit.DB.Events.UndoOperation.TransactionCommitted))
        {
            var changedElements = args.GetModifiedElementIds().Select(e => GetElement(e)).OfType<FamilyInstance>().ToList();

            if (changedElements.Count.Equals(1) &&
                changedElements.First().Symbol.Id.Equals(options.CustomFamilySymbol.Id))
            {
                addedFamilyInstance = changedElements.First();

                var uiApplication = new UIDocument(_doc).Application;

                MakeItTopmost(uiApplication);
                _documentChanged = true;

                _doc.Application.DocumentChanged -= OnDocumentChanged;
            }
        }
    }


    /// <summary>
    /// Returns the position of the first ReferencePoint that depends on the instance. First throws
    /// if the instance has none.
    /// </summary>
    public static XYZ GetReferencePointPosition(FamilyInstance fi)
    {
        var referencePoint = fi.GetDependentElements(new ElementClassFilter(typeof(ReferencePoint)))
            .Select(e => fi.Document.GetElement(e)).Where(e => e != null).Cast<ReferencePoint>().ToList();

        var point = referencePoint.Where(e => e != null).First().Position;

        return point;
    }

    private void InitFieldsStart(UIApplication app, DrawerOptions options = null)
    {
        // Options are stored first because the selection filter is created from this.options. The
        // store is initialized before it is passed to the filter.
        this.options = options;
        drawerOptionsStore.InitStart(app, options);
        _doc = app.ActiveUIDocument.Document;
        _selectionFilter = filterSelectionProvider.CreateDirectShapeGlobalPointsSelectionFilter(app.ActiveUIDocument, drawerOptionsStore, this.options);
        _uiDoc = app.ActiveUIDocument;
        viewConfigurator.InitStart(app);
    }

    private void PrepareView()
    {
        viewConfigurator.Prepare();
    }

    /// <summary>
    /// Calls CurvesThatDefineArea again inside a transaction and discards the result, so any model
    /// changes that call makes are committed.
    /// </summary>
    private void FinishFields()
    {
        using (Transaction trans = new Transaction(_doc))
        {
            trans.Start("Delete old Direct Shapes");

            drawerOptionsStore.CurvesThatDefineArea();

            trans.Commit();
        }
    }

    private void DeleteVertexPoints()
    {
        using (Transaction trans = new Transaction(_doc))
        {
            trans.Start("Delete old Direct Shapes");

            viewConfigurator.DeleteDirectShapeVertices();

            trans.Commit();
        }
    }

    private void SetPointDirectShapeWithPlace(XYZ point)
    {
        using (Transaction trans = new Transaction(_doc))
        {
            trans.Start("Delete old Direct Shapes");

            // May be null when the view direction lies in the sketch plane. Null is passed on to
            // the store unchanged.
            XYZ calc = CalculateCenterPointPosition(point);

            drawerOptionsStore.SetPointDirectShapeWithPlace(calc);

            trans.Commit();
        }
    }

    private XYZ CalculateCenterPointPosition(XYZ point)
    {
        Plane plane = _uiDoc.ActiveGraphicalView.SketchPlane.GetPlane();
        Transform transform = GetPlaneTransform(plane);

        // Maps the point and the point shifted by the view direction into plane-local coordinates,
        // where local Z = 0 is the sketch plane. The two are sorted by Z.
        var localPoints = new List<XYZ> { point, point + _uiDoc.ActiveGraphicalView.ViewDirection }
            .Select(transform.Inverse.OfPoint)
            .OrderBy(e => e.Z)
            .ToList();

        // A Z difference below 0.001 means the view direction is parallel to the plane, so there
        // is no intersection.
        if (Math.Abs(localPoints[1].Z - localPoints[0].Z) < 0.001)
        {
            return null;
        }

        // Moves along the line to local Z = 0. For example, Z values -2 and 3 give factor 0.4, and
        // -2 + 0.4·5 = 0. The unit direction times the distance equals the difference vector, so
        // the result is p0 + 0.4·(p1 − p0).
        double factor = (0d - localPoints[0].Z) / (localPoints[1].Z - localPoints[0].Z);
        XYZ localResult = localPoints[0]
            + (localPoints[1] - localPoints[0]).Normalize() * localPoints[0].DistanceTo(localPoints[1]) * factor;

        return transform.OfPoint(localResult);
    }

    private Transform GetPlaneTransform(Plane plane)
    {
        // Builds a frame with its origin and X axis from the plane and Z along the plane normal.
        // Its inverse therefore puts points on the plane at local Z = 0.
        Transform transform = Transform.Identity;
        transform.Origin = plane.Origin;
        transform.BasisX = plane.XVec;
        transform.BasisZ = plane.Normal;
        transform.BasisY = transform.BasisX.CrossProduct(transform.BasisZ).Normalize();

        return transform;
    }

    private Element GetElement(ElementId id)
    {
        return _doc.GetElement(id);
    }

}

internal static class PlaneLineIntersector
{
    /// <summary>
    /// Solves n·(r + d·dir) = n·p for d and returns r + d·dir, with d rounded to six decimals. For
    /// example, plane point (0,0,5), normal (0,0,1), ray from (1,2,0) along (0,0,1): denominator 1,
    /// d = 5, result (1,2,5). A denominator below 1e-6 returns null.
    /// </summary>
    public static XYZ IntersectPlaneLine(XYZ ray_point, XYZ ray_direction, XYZ plane_normal, XYZ plane_point)
    {
        var denominator = plane_normal.DotProduct(ray_direction);

        if (Math.Abs(denominator) < 1e-6)
        {
            // луч  плоскость
            return null;
        }

        var d = Math.Round((plane_normal.DotProduct(plane_point) - plane_normal.DotProduct(ray_point)) / denominator, 6);

        XYZ resultPoint = ray_point + ray_direction * d;

        return resultPoint;
    }
}
