/*
 * Limits what the user may pick while placing a ramp, and redraws a temporary solid preview as the
 * cursor moves. Three flags, set through AllowAny, FaceMode and HostFaceMode, choose the stage.
 * The first host pick accepts any allowed element. FaceMode rebuilds a ramp solid between the
 * context's first reference and the hovered point. HostFaceMode accepts only top faces of a host
 * and extends the point list in tempData. Both preview paths share previousFirstPoint for
 * throttling and reshape one DirectShape inside their own transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CurbRampCreator.Common;
using CurbRampCreator.Entities;
using VelveRa.Entities.FiltersFactory.CommonFilters;
using System;
using System.Collections.Generic;
using System.Linq;

internal class HostSurfaceSelectionFilter : ISelectionFilter
{
    private Document _doc;

    private IRampCreationContext _envSelectionManager;
    private XYZ previousFirstPoint;
    private UIDocument _uidoc;
    private ElementClassFilter _hostObjFilter;
    /// <summary>
    /// The single preview element, created on the first preview update and reshaped by every later
    /// update in either mode.
    /// </summary>
    private DirectShape ds = null;
    TempDataFromSelection tempData = null;
    private bool _isFirstHost = true;
    private bool _isSecondHostPath = false;
    private bool _isSecondToposolidPath = false;

    /// <summary>
    /// While true, the hovered point is appended; afterwards it replaces the last point.
    /// </summary>
    private bool _isFirstPoint = true;
    private bool _leftSide = true;

    public HostSurfaceSelectionFilter(UIDocument uidoc, IRampCreationContext workPlaneManager)
    {
        _uidoc = uidoc;
        _doc = uidoc.Document;
        _envSelectionManager = workPlaneManager;
        _hostObjFilter = new ElementClassFilter(typeof(HostObject));
    }

    public bool AllowElement(Element elem)
    {
        // Elements that fail HostFilter are never pickable.
        if (!HostFilter.PassesFilter(elem))
            return false;

        // Once the first host is picked, only the element whose id string equals PickedHostElement
        // stays pickable.
        if (_isFirstHost == false)
            if (elem.Id.ToString() != _envSelectionManager.GetSelectedData().PickedHostElement)
                return false;

        // A toposolid is accepted only when its HostTopoId is null or equals the invalid id.
        Toposolid refToposolid = elem as Toposolid;
        if (refToposolid != null)
        {
            if (refToposolid.HostTopoId == null)
                return true;
            if (refToposolid.HostTopoId.ToString() == ElementId.InvalidElementId.ToString())
                return true;
            return false;
        }

        return true;
    }

    /// <summary>
    /// Runs as the cursor hovers over references, so the preview updates happen here. With all
    /// three mode flags false, every non-null reference is rejected.
    /// </summary>
    public bool AllowReference(Reference refer, XYZ point)
    {
        if (refer is null)
            return false;
        if (_isFirstHost)
            return true;
        if (_isSecondHostPath)
        {
            UpdateTempToposolidSolidData(refer);
            return true;
        }
        if (_isSecondToposolidPath)
        {
            Element element = _doc.GetElement(refer);
            GeometryObject geomObject = element.GetGeometryObjectFromReference(refer);
            if (geomObject is Face face)
            {
                if (element is HostObject hostObject)
                {
                    // References are compared by stable representation, so a face counts only when
                    // it matches one of the host's top faces.
                    string referenceId = refer.ConvertToStableRepresentation(_doc);
                    List<string> topReferences = HostObjectUtils.GetTopFaces(hostObject).Select(x => x.ConvertToStableRepresentation(_doc)).ToList();
                    if (topReferences.Contains(referenceId))
                    {
                        UpdateTempSolidData(refer, _leftSide);
                        return true;
                    }
                }
                
            }
        }

        return false;
    }

    /// <summary>
    /// Adds or moves the current point in tempData.Points, has the selected data recompute its
    /// contour, and extrudes that contour upward by ExtrusionDistance into the preview. tempData
    /// must already be set, through FaceMode or the TempData setter. Any exception, including one
    /// from a null tempData, is caught and the preview stays as it was.
    /// </summary>
    private void UpdateTempSolidData(Reference refer, bool runAnotherCalculationIfPossible)
    {
        try
        {

            XYZ globalPoint = refer.GlobalPoint;
            if (globalPoint is null)
                return;

            // Hover positions within one unit in plan of the last handled point are skipped, so
            // small cursor moves do not rebuild the solid.
            if (SamePointIs(globalPoint))
                return;

            previousFirstPoint = globalPoint;



            if (_isFirstPoint)
            {
                tempData.Points.Add(globalPoint);
            }
            else
            {
                tempData.Points[tempData.Points.Count - 1] = globalPoint;
            }

            if (_envSelectionManager.GetSelectedData() != null)
            {

                // _isFirstPoint is passed before it is cleared, so the callee sees true only on
                // the call that appended the point.
                _envSelectionManager.GetSelectedData().UpdateDirectShapeSolidData(tempData.Points, runAnotherCalculationIfPossible, tempData.IsFirstLeft, _isFirstPoint);
                if (_isFirstPoint)
                {
                    _isFirstPoint = false;
                }
                if (_envSelectionManager.GetSelectedData().DirectShapeSolidData.SolidContour != null)
                {
                    Solid solid = null;
                    solid = GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { _envSelectionManager.GetSelectedData().DirectShapeSolidData.SolidContour }, XYZ.BasisZ, _envSelectionManager.GetSelectedData().DirectShapeSolidData.ExtrusionDistance);
                    if (solid != null)
                    {
                        using Transaction t = new Transaction(_doc);
                        t.Start("Transaction");

                        if (ds == null)
                        {
                            ds = DirectShape.CreateElement(_doc, new ElementId(BuiltInCategory.OST_GenericModel));
                            InterfaceUtils.SetLineStyleForDSElement(_doc, ds);
                        }
                        ds.SetShape(new GeometryObject[] { solid });
                        t.Commit();
                    }
                }
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Builds the FaceMode preview. It takes the loop points between the first reference's global
    /// point and the hovered point, makes an EnvRampSolid from the first two, and stores its
    /// vectors. tempData is reassigned on each call, so points added in HostFaceMode are not kept.
    /// </summary>
    private void UpdateTempToposolidSolidData(Reference refer)
    {
        try
        {


            XYZ globalPoint = refer.GlobalPoint;

            if (SamePointIs(globalPoint))
                return;

            previousFirstPoint = globalPoint;


            tempData = _envSelectionManager.GetSelectedData().HighlightedLoop.GetPointsOnCurves(_envSelectionManager.GetSelectedData().FirstReference.GlobalPoint, globalPoint);
           
            EnvRampSolid envRampSolid = new EnvRampSolid(_doc, tempData.Points[0], tempData.Points[1]);
            tempData.EdgeVector = envRampSolid.EdgeVector;
            tempData.ToCenterVector = envRampSolid.ToCenterNormalizedVector;
            if (envRampSolid.SolidContour != null)
            {
                Solid solid = null;
                solid = GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { envRampSolid.SolidContour }, XYZ.BasisZ, envRampSolid.ExtrusionDistance);
                if (solid != null)
                {
                    using Transaction t = new Transaction(_doc);
                    t.Start("Transaction");
                    if (ds == null)
                    {
                        ds = DirectShape.CreateElement(_doc, new ElementId(BuiltInCategory.OST_GenericModel));
                        InterfaceUtils.SetLineStyleForDSElement(_doc, ds);
                    }
                    ds.SetShape(new GeometryObject[] { solid });
                    t.Commit();
                    // These two are stored only after a commit; if no solid is built, tempData
                    // keeps the vectors but not these.
                    tempData.DirectShape = ds;
                    tempData.EnvRampSolid = envRampSolid;
                }
            }
        }
        catch (Exception)
        {

        }

    }

    private void RecalculatePoints(XYZ screenPoint)
    {
        if (screenPoint is null)
            return;

        XYZ globalPoint = FindIntersectionPointWithPlane(screenPoint);

        if (SamePointIs(globalPoint))
            return;

        previousFirstPoint = globalPoint;

        using (Transaction t = new Transaction(Document))
        {
            t.Start("SurfaceRegionRedrawPreview");

            _envSelectionManager.ShowPreviewAt(globalPoint);
            t.Commit();
        }
    }

    private XYZ FindIntersectionPointWithPlane(XYZ screenPoint)
    {
        XYZ worldPoint = screenPoint;

        Plane viewPlane = _uidoc.ActiveGraphicalView.SketchPlane.GetPlane();
        Transform tf = GetPlaneTransform(viewPlane);
        IEnumerable<XYZ> points = new List<XYZ>() { worldPoint, worldPoint + _uidoc.ActiveGraphicalView.ViewDirection }
                   .Select(tf.Inverse.OfPoint);

        List<XYZ> orderedPointList = points.OrderBy(z => z.Z).ToList();
        if (Math.Abs(orderedPointList[1].Z - orderedPointList[0].Z) < 0.0010)
        {
            return null;
        }
        double xPercentage = (0 - orderedPointList[0].Z) / (orderedPointList[1].Z - orderedPointList[0].Z);
        XYZ p2Help = orderedPointList[0] + ((orderedPointList[1] - orderedPointList[0]).Normalize()) * (orderedPointList[0].DistanceTo(orderedPointList[1])) * xPercentage;
        return tf.OfPoint(p2Help);
    }

    private Transform GetPlaneTransform(Plane plane)
    {
        Transform tf = Transform.Identity;
        tf.Origin = plane.Origin;
        tf.BasisX = plane.XVec;
        tf.BasisZ = plane.Normal;
        tf.BasisY = tf.BasisX.CrossProduct(tf.BasisZ).Normalize();
        return tf;
    }



    /// <summary>
    /// Compares X and Y only. A previous point (0,0,5) and a new point (0.6,0.6,0) are 0.85 apart,
    /// which is under 1, so the new point counts as the same. With no previous point, nothing
    /// counts as the same.
    /// </summary>
    private bool SamePointIs(XYZ globalPoint)
    {
        if (previousFirstPoint != null)
            if (GetZeroXYZ(previousFirstPoint).DistanceTo(GetZeroXYZ(globalPoint)) < 1)
                return true;
        return false;
    }

    /// <summary>
    /// Drops Z; a null point is treated as the origin.
    /// </summary>
    private XYZ GetZeroXYZ(XYZ point)
    {
        if (point == null)
            point = new XYZ();
        return new XYZ(point.X, point.Y, 0);
    }

    /// <summary>
    /// Pairs every edge of every loop of the faces with its stable reference string, then keeps one
    /// entry per string. An edge shared by two faces keeps the face that came first in the input.
    /// </summary>
    public static List<(Face, string)> GetFaceReferenceKeys(Document doc, List<Face> faces)
    {
        List<(Face, string)> edges = null;
        foreach (Face face in faces)
        {
            EdgeArrayArray edge_loops = face.EdgeLoops;
            foreach (EdgeArray edge_loop in edge_loops)
            {
                foreach (Edge edge in edge_loop)
                {
                    if (edges == null)
                    {
                        edges = new List<(Face, string)>();
                    }
                    edges.Add((face, edge.Reference.ConvertToStableRepresentation(doc)));
                }
            }
        }
        edges = edges.GroupBy(x => x.Item2).Select(x => x.FirstOrDefault()).ToList();
        return edges;
    }

    /// <summary>
    /// While true, AllowElement admits any element that passes HostFilter, and AllowReference
    /// accepts every reference without a preview.
    /// </summary>
    public bool AllowAny
    {
        get => _isFirstHost;

        set
        {
            // The three mode setters keep the flags exclusive: setting one true clears the other
            // two, while setting one false clears only itself.
            _isFirstHost = value;
            if (_isFirstHost)
            {
                _isSecondHostPath = false;
                _isSecondToposolidPath = false;
            }
        }
    }

    public bool FaceMode
    {
        get => _isSecondHostPath;

        set
        {
            _isSecondHostPath = value;
            if (_isSecondHostPath)
            {
                _isFirstHost = false;
                _isSecondToposolidPath = false;
            }
        }
    }

    public bool HostFaceMode
    {
        get => _isSecondToposolidPath;

        set
        {
            _isSecondToposolidPath = value;
            if (_isSecondToposolidPath)
            {
                _isFirstHost = false;
                _isSecondHostPath = false;
            }
        }
    }

    public Document Document => _doc;

    public TempDataFromSelection TempData { get => tempData; set => tempData = value; }
    /// <summary>
    /// Setting this back to true makes the next HostFaceMode update append a new point rather than
    /// move the last one.
    /// </summary>
    public bool IsFirstPoint { get => _isFirstPoint; set => _isFirstPoint = value; }
    /// <summary>
    /// Passed as runAnotherCalculationIfPossible on each HostFaceMode update.
    /// </summary>
    public bool LeftSide { get => _leftSide; set => _leftSide = value; }
}
