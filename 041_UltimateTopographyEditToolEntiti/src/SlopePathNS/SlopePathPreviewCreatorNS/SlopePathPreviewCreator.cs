/*
 * Builds and refreshes a live preview of a slope path over a Revit topography. Two initial points
 * get a computed end elevation and become a line or an arc, which is shown through a direct shape.
 * Preview topo points are then spread along that curve between its crossings with the topography.
 * Init must run first, and SetIniPoints must supply at least two points before CreateLinePreview.
 * The curve, its direct shape and the preview points persist between calls: each preview deletes
 * the earlier points and reuses the shape while it is still a valid element.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DirectShapeCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointIdsStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsDeleterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.Entities.SlopePathNS.SlopePathLineIntersectorNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Properties;

namespace UltimateTopographyEditTool.Entities.SlopePathNS.SlopePathPreviewCreatorNS
{
    internal class SlopePathPreviewCreator:ISlopePathPreviewCreator
    {
        private readonly ISlopePathLineIntersector _lineIntersector;
        private readonly IRTreeXYZComparer _comparer;
        private readonly IInterfaceManager _interfaceManager;
        private readonly ITopoManager _topoManager;
        private readonly ITopoPointsFactory _topoPointsFactory;
        private readonly ITopoPointsDeleter _topoPointsDeleter;
        private readonly ITemporaryPointsStorage _temporaryPointsStorage;
        private readonly IDirectShapeCreator _directShapeCreator;

        /// <summary>
        /// Set by Init; every transaction, lookup and deletion here runs against this document.
        /// </summary>
        private Document _doc;
        /// <summary>
        /// Reused across previews and replaced only when IsMainDirectShapeValid fails.
        /// </summary>
        private DirectShape _mainDirectShape;
        private Curve _mainCurve;
        /// <summary>
        /// Points of the latest preview; the next preview deletes them before making new ones.
        /// </summary>
        private IList<ITopoPoint> _topoPoints; 
        /// <summary>
        /// Only the first and last entries shape the preview; the last one's elevation is replaced.
        /// </summary>
        private IList<XYZ> _iniPoints;

        public SlopePathPreviewCreator(
            ISlopePathLineIntersector lineIntersector,
            IRTreeXYZComparer comparer,
            IInterfaceManager interfaceManager,
            ITopoManager topoManager,
            ITopoPointsFactory topoPointsFactory,
            ITopoPointsDeleter topoPointsDeleter,
            ITemporaryPointsStorage temporaryPointsStorage,
            IDirectShapeCreator directShapeCreator)
        {
            _lineIntersector = lineIntersector;
            _comparer = comparer;
            _interfaceManager = interfaceManager;
            _topoManager = topoManager;
            _topoPointsFactory = topoPointsFactory;
            _topoPointsDeleter = topoPointsDeleter;
            _temporaryPointsStorage = temporaryPointsStorage;
            _directShapeCreator = directShapeCreator;
        }

        /// <summary>
        /// Length of the curve's projection onto Z = 0, so a steep path reports its plan length; 0
        /// when the curve is null or the projection cannot be fitted.
        /// </summary>
        public double GetFlatCurveLength(Curve curve)
        {
            if (curve == null)
                return 0.0;
            var flatCurve = FlatCurve(curve);
            return flatCurve == null ? 0.0 : flatCurve.Length;
        }

        /// <summary>
        /// The end elevation is computed before the transaction opens; the flat length is reported
        /// after commit, so the view model sees the committed curve.
        /// </summary>
        public void CreateLinePreview()
        {
            var points= SetElevationToEndPont(_iniPoints);
            using (var t = new Transaction(_doc))
            {
                t.Start(Language.GetFunctionLocalName(new Wrap()));
                _temporaryPointsStorage.UpdateAll();
                // The new _mainCurve is built first, so the topo points follow the curve of this
                // call.
                CreateMainCurve(points);
                CreateTopoPoints();
                t.Commit();
            }

            // When CreateCurve gave null, _mainCurve is null here and 0 is reported.
            IoCContainer.ViewModelManager.SlopePathRecalculateValues(GetFlatCurveLength(_mainCurve));
        }

        private void CreateTopoPoints()
        {
            DeletePreviousPoints();
            _topoPoints = CreateNewPoints();
            HighlightPoints();
        }

        private void HighlightPoints()
        {
            foreach (var topoPoint in _topoPoints)
            {
                topoPoint.Highlight();
            }
        }

        private IList<ITopoPoint> CreateNewPoints()
        {
            // Each point is made through the factory with its third argument set to true.
            return GetMidPoints(WorkerConstants.Node.PreviewPointCount)
                .Select(s => _topoPointsFactory.GetTopoPoint(_doc, s, true))
                .ToList();
        }

        private void DeletePreviousPoints()
        {
            _topoPointsDeleter.Delete(_doc, _topoPoints);
        }

        /// <summary>
        /// On a null curve the existing direct shape keeps its earlier geometry, because nothing
        /// below runs.
        /// </summary>
        private void CreateMainCurve(IList<XYZ> points)
        {
            _mainCurve = CreateCurve(points);
            if (_mainCurve == null)
                return;
            _interfaceManager.SetLineStyle(_mainCurve,InnerLineStyle.SlopePath);
            _mainDirectShape = GetOrCreateMainDirectShape();
            _directShapeCreator.SetShapeForAbsoluteVisibility(_mainDirectShape,
                new List<GeometryObject>() {_mainCurve});
        }

        private Curve CreateCurve(IList<XYZ> points)
        {
            // Null gives no curve; a magnitude below DistanceForCompare gives a straight line; any
            // other value gives an arc whose bulge grows with it.
            var arcCurve = IoCContainer.ViewModelManager.GetSlopePathArcCurve();
            if (arcCurve == null)
                return null;
            var arc = (double) arcCurve;
            if (IsLine(arc))
                return CreateLineCurve(points);
            return CreateAcrCurve(points, arc);
        }

        /// <summary>
        /// Must precede every other call; the fresh list lets the first preview's deletion run on
        /// an empty list.
        /// </summary>
        public void Init(Document doc)
        {
            _doc = doc;
            _topoPoints=new List<ITopoPoint>();
        }

        public IList<ITopoPoint> GetMidPoints()
        {
            return _topoPoints;
        }

        public void SetIniPoints(IList<XYZ> points)
        {
            _iniPoints = points;
        }

        /// <summary>
        /// Deletion edits the document, so the caller must have a transaction open.
        /// </summary>
        public void ResetMainCurve()
        {
            DeleteMainCurve();
        }

        /// <summary>
        /// Removes the points from the document but keeps the list, unlike ResetTopoPoints, which
        /// drops the list without deleting anything.
        /// </summary>
        public void DeleteTopoPoints()
        {
            _topoPointsDeleter.Delete(_doc,_topoPoints);
        }

        private void DeleteMainCurve()
        {
            if (!IsValid())
                return;
            _doc.Delete(_mainDirectShape.Id);
        }

        public void ResetTopoPoints()
        {
            _topoPoints = new List<ITopoPoint>();
        }

        private Curve FlatCurve(Curve curve)
        {
            // Tessellate, drop Z, then discard points closer than DistanceForCompare before
            // fitting a non-periodic Hermite spline through the rest.
            var points = curve.Tessellate().Select(FlatPoint).ToList();
            var comparedPoints = _comparer.InitialiseAndDistinct(points, WorkerConstants.Node.DistanceForCompare, true);
            try
            {
                return HermiteSpline.Create(comparedPoints, false);
            }
            catch (Exception)
            {
                // Any failure of the fit becomes null, which GetFlatCurveLength turns into 0.
                return null;
            }
        }
        private XYZ FlatPoint(XYZ point) => new XYZ(point.X, point.Y, 0.0);

        /// <summary>
        /// A trial curve from the raw points supplies the plan length, which the view model maps to
        /// an elevation; the result keeps the first point and gives the last its X and Y with that
        /// Z.
        /// </summary>
        private IList<XYZ> SetElevationToEndPont(IList<XYZ> endPoints)
        {
            var lastPoint = endPoints.Last();
            var curve = CreateCurve(endPoints);
            var length = GetFlatCurveLength(curve);
            var endElevation = IoCContainer.ViewModelManager.GetSlopePathGetEndElevation(length);
            var pointWithZ = new XYZ(lastPoint.X, lastPoint.Y, endElevation);
            return new List<XYZ> {endPoints.First(), pointWithZ};
        }

        private IList<XYZ> GetMidPoints(int density)
        {
            // The as-cast gives null when the stored id is not a TopographySurface.
            var topo = _doc.GetElement(_topoManager.GetTopoId()) as TopographySurface;
            var doubles = _lineIntersector.GetIntersectionPoints(topo, _mainCurve);
            // The intersector yields only the crossings, so 0.0 opens the first span at the curve
            // start (the -1 of an unusable topography gives no crossings, so the whole curve is one
            // span) and 1.0 closes the final span at the curve end; normalized evaluation means the
            // values run 0 to 1.
            if (doubles.Contains(-1))
                doubles.Clear();
            doubles.Insert(0, 0.0);
            doubles.Add(1.0);
            // Passing density - 1 makes each span take PreviewPointCount steps; with 4 and
            // crossings none, the span 0 to 1 gives parameters 0, 0.25, 0.5, 0.75 and 1.
            return CreateMidPointsForInter(_mainCurve, doubles, density - 1);
        }

        private IList<XYZ> CreateMidPointsForInter(Curve mainCurve, IList<double> doubles, int density)
        {
            var points = new List<XYZ>();
            // A crossing shared by two spans is added once as the end of one span and again as the
            // start of the next.
            for (var i = 1; i < doubles.Count; i += 1) 
            {
                var start = doubles[i - 1];
                var end = doubles[i];
                var step = (end - start) / (density + 1.0);
                // The span width here is a normalized parameter, yet it is compared with
                // DistanceForCompare; narrower spans add no points.
                if (Math.Abs(start - end) < WorkerConstants.Node.DistanceForCompare)
                {
                    continue;
                }

                var ps = Enumerable.Range(0, density + 1)
                    .Select(s => start + step * s)
                    .Select(s => mainCurve.Evaluate(s, true))
                    .ToList();
                // The span end is added separately because Range stops one step short of it.
                ps.Add(mainCurve.Evaluate(end, true));
                points.AddRange(ps);
            }
            return points;
        }

        private DirectShape GetOrCreateMainDirectShape()
        {
            if (!IsMainDirectShapeValid())
                return CreateDirestShape();
            return _mainDirectShape;
        }

        private bool IsMainDirectShapeValid()
        {
            if (_mainDirectShape != null)
            {
                if (_mainDirectShape.IsValidObject)
                {
                    // Valid means assigned, not deleted from the model, and holding a real element
                    // id.
                    return _mainDirectShape.Id.Equals(ElementId.InvalidElementId) ==
                           false;
                }
            }

            return false;
        }

        private DirectShape CreateDirestShape()
        {
            // The category id comes from WorkerConstants.View.VisualResultGraph cast to
            // BuiltInCategory.
            var ds = DirectShape.CreateElement(_doc, new ElementId((BuiltInCategory)(int)Properties.WorkerConstants.View.VisualResultGraph));
            _directShapeCreator.SetPresentationType(ds,true);
            return ds;
        }

        /// <summary>
        /// The arc value is read as a plain factor, so values closer to zero than
        /// DistanceForCompare count as straight.
        /// </summary>
        private bool IsLine(double arcCurve)
        {
            return Math.Abs(arcCurve) < WorkerConstants.Node.DistanceForCompare;
        }

        private Curve CreateAcrCurve(IList<XYZ> points, double arcCurve)
        {
            var direction = points[1] - points[0];
            // Z crossed with the chord gives a horizontal perpendicular; the third arc point is
            // moved opposite to it by arc times the half-chord.
            var normalize = XYZ.BasisZ.CrossProduct(direction).Normalize();
            var centrPoint = points[0] + direction * 0.5;
            var distance = centrPoint.DistanceTo(points[0]);
            // For points (0,0,0) and (10,0,0) with arc 1, the offset is (0,5,0) and p is (5,-5,0):
            // a half circle bulging toward -Y. Arc 0.5 gives (5,-2.5,0).
            var offsetForMove = normalize * arcCurve * distance;
            var p = centrPoint - offsetForMove;
            return Arc.Create(points[0],
                points[1], p);
        }

        private Curve CreateLineCurve(IList<XYZ> points)
        {
            // A straight chord between the two points, which keeps their elevation difference.
            return Line.CreateBound(points[0],
                points[1]);
        }

        /// <summary>
        /// Repeats the IsMainDirectShapeValid test and guards DeleteMainCurve from deleting an
        /// unassigned or already removed shape.
        /// </summary>
        private bool IsValid()
        {
            if (_mainDirectShape != null)
            {
                if (_mainDirectShape.IsValidObject)
                {
                    return _mainDirectShape.Id.Equals(ElementId.InvalidElementId) ==
                           false;
                }
            }

            return false;
        }
    }
}
