/*
 * Filters what the user may pick and draws a live ramp preview while the cursor hovers.
 * AllowElement admits host objects only, and when element mode is off it admits only the picked
 * host element. AllowReference runs per hovered reference: element mode accepts it directly, point
 * mode rebuilds _prevSelectData from the highlighted loop between the first reference and the
 * cursor, and face mode adds or moves a point on a top face and updates the selection data's
 * solid. Both preview paths write the extruded solid into one reused DirectShape, and moves of
 * under one unit in plan are skipped. The three modes exclude one another whenever a setter turns
 * one on.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CurbRampCreator.Common;
using CurbRampCreator.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using Curve = Autodesk.Revit.DB.Curve;
using Document = Autodesk.Revit.DB.Document;
using HostObject = Autodesk.Revit.DB.HostObject;
using Plane = Autodesk.Revit.DB.Plane;
using Transform = Autodesk.Revit.DB.Transform;
using XYZ = Autodesk.Revit.DB.XYZ;

internal sealed class SelectionFilter : ISelectionFilter
{
    private readonly DataStore _mouseHandler;
    /// <summary>
    /// Last cursor point that produced a preview, compared in plan only.
    /// </summary>
    private XYZ _prevPointSnapped;
    private readonly UIDocument _uiDoc;
    private readonly Document _doc;
    private readonly Autodesk.Revit.DB.ElementClassFilter _hostFilter;
    /// <summary>
    /// Created on the first preview and reused afterwards.
    /// </summary>
    private Autodesk.Revit.DB.DirectShape _previewDirectShapeEntity = null;
    /// <summary>
    /// Points and preview data shared with callers through GetTempData and SetTempData; face mode
    /// needs it set beforehand.
    /// </summary>
    private TempDataFromSelection _prevSelectData = null;
    private bool _simpleWallsAvailable = true;
    private bool _simpleFloorsAvailable = false;
    private bool _twoLevAvailable = false;
    /// <summary>
    /// In face mode, true makes the next hover append a point and false makes it replace the last
    /// one.
    /// </summary>
    private bool _isFirstPoint = true;
    private bool _isLeft = true;
    public SelectionFilter(UIDocument uiDoc, DataStore mouseHandler)
    {
        _uiDoc = uiDoc;
        _doc = uiDoc.Document;
        _mouseHandler = mouseHandler;
        _hostFilter = new Autodesk.Revit.DB.ElementClassFilter(typeof(HostObject));
    }

    public bool AllowElement(Autodesk.Revit.DB.Element elem)
    {
        if (!VelveRa.Entities.FiltersFactory.CommonFilters.HostFilter.PassesFilter(elem)) { return false; }

        if (!_simpleWallsAvailable)
        {
            // Compares the id's string form with the stored PickedHostElement string.
            if (elem.Id.ToString() != _mouseHandler.GetSelectionData().PickedHostElement) { return false; }
        }

        return true;
    }

    /// <summary>
    /// Element mode is tested first, so in that mode no preview is built.
    /// </summary>
    public bool AllowReference(Autodesk.Revit.DB.Reference reference, XYZ position)
    {
        if (!(reference is null))
        {
            if (_simpleWallsAvailable)
            {
                return true;
            }
            if (_twoLevAvailable)
            {
                AddTempPointsForRamps(reference);
                return true;
            }
            if (_simpleFloorsAvailable)
            {
                var element = _doc.GetElement(reference);
                var geoOb = element.GetGeometryObjectFromReference(reference);

                if (geoOb is Autodesk.Revit.DB.Face face)
                {
                    if (element is HostObject hostObject)
                    {
                        // Comparing stable representation strings lets two distinct Reference
                        // objects for the same face match.
                        var refTarget = reference.ConvertToStableRepresentation(_doc);
                        var refsTop = HostObjectUtils.GetTopFaces(hostObject).Select(ToStableRepresentation).ToList();
                        if (refsTop.Contains(refTarget))
                        {
                            AddTempPointsForRamps(reference, _isLeft);
                            return true;
                        }
                    }
                }
            }
        }

        return false;
    }

    private void AddTempPointsForRamps(Autodesk.Revit.DB.Reference reference, bool left)
    {
        try
        {
            var point = reference.GlobalPoint;

            if (!(point is null))
            {
                if (IsPointEqualsToPrevPoint(point)) return;

                _prevPointSnapped = point;

                // First hover on [A, B] at C gives [A, B, C]; a later hover at D gives [A, B, D].
                if (_isFirstPoint)
                {
                    _prevSelectData.Points.Add(point);
                }
                else
                {
                    _prevSelectData.Points[_prevSelectData.Points.Count - 1] = point;
                }

                if (!(_mouseHandler.GetSelectionData() is null))
                {
                    _mouseHandler.GetSelectionData().UpdateDirectShapeSolidData(_prevSelectData.Points, left, _prevSelectData.IsFirstLeft, _isFirstPoint);
                    // Cleared after the first update, so later hovers replace the trailing point.
                    if (_isFirstPoint) _isFirstPoint = false;
                    if (!(_mouseHandler.GetSelectionData().DirectShapeSolidData.SolidContour is null))
                    {
                        Solid solid = null;

                        solid = GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop>() { _mouseHandler.GetSelectionData().DirectShapeSolidData.SolidContour }, XYZ.BasisZ, _mouseHandler.GetSelectionData().DirectShapeSolidData.ExtrusionDistance);

                        if (!(solid is null))
                        {
                            using (var tr = new Transaction(_doc))
                            {
                                tr.Start(ResourceStringDecoder.Lookup(-1529790323));
                                if (_previewDirectShapeEntity is null)
                                {
                                    _previewDirectShapeEntity = Autodesk.Revit.DB.DirectShape.CreateElement(_doc, new ElementId(Autodesk.Revit.DB.BuiltInCategory.OST_GenericModel));
                                    InterfaceUtils.SetLineStyleForDSElement(_doc, _previewDirectShapeEntity);
                                }
                                _previewDirectShapeEntity.SetShape(new global::Autodesk.Revit.DB.GeometryObject[] { solid });
                                tr.Commit();
                            }
                        }
                    }
                }
            }
        }
        catch (Exception)
        {
        }

    }

    /// <summary>
    /// Rebuilds _prevSelectData on every hover from the loop points between the first reference's
    /// GlobalPoint and the cursor, then sizes the ramp from its first two points; any exception
    /// leaves the earlier preview in place.
    /// </summary>
    private void AddTempPointsForRamps(Autodesk.Revit.DB.Reference reference)
    {
        try
        {
            var point = reference.GlobalPoint;

            if (IsPointEqualsToPrevPoint(point)) return;

            _prevPointSnapped = point;

            _prevSelectData = _mouseHandler.GetSelectionData().HighlightedLoop.GetPointsOnCurves(_mouseHandler.GetSelectionData().FirstReference.GlobalPoint, point);

            var rampSolidData = new EnvRampSolid(_doc, _prevSelectData.Points[0], _prevSelectData.Points[1]);
            _prevSelectData.EdgeVector = rampSolidData.EdgeVector;
            _prevSelectData.ToCenterVector = rampSolidData.ToCenterNormalizedVector;

            if (!(rampSolidData.SolidContour is null))
            {
                Solid solid = null;

                solid = GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop>() { rampSolidData.SolidContour }, XYZ.BasisZ, rampSolidData.ExtrusionDistance);

                if (!(solid is null))
                {
                    using (var tr = new Transaction(_doc))
                    {
                        tr.Start(ResourceStringDecoder.Lookup(-1529790323));
                        if (_previewDirectShapeEntity is null)
                        {
                            _previewDirectShapeEntity = Autodesk.Revit.DB.DirectShape.CreateElement(_doc, new ElementId(Autodesk.Revit.DB.BuiltInCategory.OST_GenericModel));
                            InterfaceUtils.SetLineStyleForDSElement(_doc, _previewDirectShapeEntity);
                        }
                        _previewDirectShapeEntity.SetShape(new GeometryObject[] { solid });
                        tr.Commit();
                    }

                    // Recorded only after a solid was built, so a failed hover keeps the previous
                    // DirectShape and EnvRampSolid.
                    _prevSelectData.DirectShape = _previewDirectShapeEntity;
                    _prevSelectData.EnvRampSolid = rampSolidData;
                }
            }
        }
        catch (Exception)
        {
        }

    }

    /// <summary>
    /// UpdatePreview deletes and creates marker elements, which needs this transaction around it.
    /// </summary>
    private void AddTempPoints(XYZ point)
    {
        if (point == null)
        {
            return;
        }

        var snappedPoint = ProjectPointOnPlane(point);

        var isEquals = IsPointEqualsToPrevPoint(snappedPoint);

        if (isEquals)
        {
            return;
        }

        _prevPointSnapped = snappedPoint;
        using (var transaction = new Transaction(GetDocument()))
        {
            transaction.Start(ResourceStringDecoder.Lookup(-1529790305));
            _mouseHandler.UpdatePreview(snappedPoint);
            transaction.Commit();
        }
    }

    /// <summary>
    /// Moves along the view direction to the sketch plane: both points go to plane-local
    /// coordinates where the plane is Z = 0, and the line is interpolated to Z = 0. Local Z values
    /// of -2 and 3 give a factor of 2 / 5 = 0.4, so the result lies 40% of the way from the lower
    /// point.
    /// </summary>
    private XYZ ProjectPointOnPlane(XYZ point)
    {
        var plane = _uiDoc.ActiveGraphicalView.SketchPlane.GetPlane();

        var edgeTr = GetEdgeTransform(plane);

        var planeLineVectorsInNewBase = new List<XYZ>
        {
            point,
            point + _uiDoc.ActiveGraphicalView.ViewDirection
        }.Select(el => edgeTr.Inverse.OfPoint(el));

        var normVectors = planeLineVectorsInNewBase.OrderBy(el => el.Z).ToList();

        XYZ resultVector;

        // A line nearly parallel to the plane has no usable crossing and yields null.
        if (Math.Abs(normVectors[1].Z - normVectors[0].Z) < 0.001)
        {
            resultVector = null;
        }
        else
        {
            var multiplyValue = (0 - normVectors[0].Z) / (normVectors[1].Z - normVectors[0].Z);

            // The normalized direction times the distance is the full difference vector, so this
            // is the lower point plus the factor times that difference.
            var resVector = normVectors[0] + (normVectors[1] - normVectors[0]).Normalize() * normVectors[0].DistanceTo(normVectors[1]) * multiplyValue;

            resultVector = edgeTr.OfPoint(resVector);
        }

        return resultVector;
    }

    private Transform GetEdgeTransform(Plane edgePlane)
    {
        var tr = Transform.Identity;

        tr.Origin = edgePlane.Origin;
        tr.BasisX = edgePlane.XVec;
        tr.BasisZ = edgePlane.Normal;
        // The Y axis is taken as X cross Z; Origin, X and normal come straight from the plane.
        tr.BasisY = tr.BasisX.CrossProduct(tr.BasisZ).Normalize();

        return tr;
    }

    private bool IsPointEqualsToPrevPoint(XYZ currPoint)
    {
        // Uses plan distance with a threshold of 1, so (0, 0, 5) against (0.6, 0.7, 0) gives about
        // 0.92 and counts as equal.
        var res = _prevPointSnapped != null && Get2DPoint(_prevPointSnapped).DistanceTo(Get2DPoint(currPoint)) < 1;

        return res;
    }

    private XYZ Get2DPoint(XYZ point)
    {
        // A null point is treated as the origin.
        if (point is null)
        {
            point = new XYZ();
        }

        var pointTwoDim = new XYZ(point.X, point.Y, 0);

        return pointTwoDim;
    }

    /// <summary>
    /// Pairs each edge's stable reference string with its face; for an edge shared by two faces,
    /// only the pair from the face listed first is kept.
    /// </summary>
    public static List<(Face, string)> GetFaceEdgeReferences(Document doc, List<Face> allFaces)
    {
        List<(Face, string)> alledgesrefs = null;
        foreach (var face in allFaces)
        {

            var edgesArrayList = face.EdgeLoops;
            foreach (EdgeArray edgesList in edgesArrayList)
            {
                foreach (Edge edge in edgesList)
                {
                    if (alledgesrefs is null)
                    {
                        alledgesrefs = new List<(Face, string)>();
                    }
                    alledgesrefs.Add((face, edge.Reference.ConvertToStableRepresentation(doc)));
                }
            }
        }

        alledgesrefs = alledgesrefs.GroupBy(el => el.Item2).Select(el => el.FirstOrDefault()).ToList();

        return alledgesrefs;
    }

    public bool GetPickElements()
    {
        return _simpleWallsAvailable;
    }

    /// <summary>
    /// Turning any mode on clears the other two, while turning one off leaves the others, so all
    /// three can be false.
    /// </summary>
    public void SetPickElements(bool val)
    {
        _simpleWallsAvailable = val;

        if (_simpleWallsAvailable)
        {
            _simpleFloorsAvailable = false;
            _twoLevAvailable = false;
        }
    }

    public bool GetPickPoints()
    {
        return _twoLevAvailable;
    }

    public void SetPickPoints(bool val)
    {
        _twoLevAvailable = val;

        if (_twoLevAvailable)
        {
            _simpleWallsAvailable = false;
            _simpleFloorsAvailable = false;
        }
    }

    public bool GetPickFaces()
    {
        return _simpleFloorsAvailable;
    }

    public void SetPickFaces(bool val)
    {
        _simpleFloorsAvailable = val;

        if (_simpleFloorsAvailable)
        {
            _simpleWallsAvailable = false;
            _twoLevAvailable = false;
        }
    }

    public Document GetDocument()
    {
        return _doc;
    }

    public TempDataFromSelection GetTempData()
    {
        return _prevSelectData;
    }

    public void SetTempData(TempDataFromSelection val)
    {
        _prevSelectData = val;
    }

    public bool GetUseSnapping()
    {
        return _isLeft;
    }

    /// <summary>
    /// Stores the _isLeft flag that face mode passes to UpdateDirectShapeSolidData as the left-side
    /// argument.
    /// </summary>
    public void SetUseSnapping(bool val)
    {
        _isLeft = val;
    }

    public bool GetAddNextPoint()
    {
        return _isFirstPoint;
    }

    public void SetAddNextPoint(bool val)
    {
        // Setting true makes the next face-mode hover append a point instead of replacing the last
        // one.
        _isFirstPoint = val;
    }

    private string ToStableRepresentation(Autodesk.Revit.DB.Reference r)
    {
        return r.ConvertToStableRepresentation(_doc);
    }
}
