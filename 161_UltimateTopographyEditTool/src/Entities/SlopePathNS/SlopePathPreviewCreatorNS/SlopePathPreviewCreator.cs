/*
 * Draws a preview of a slope path in a Revit document and places topography points along it.
 * CreateLinePreview takes the points given to SetIniPoints and lifts the end point to an elevation
 * the view model computes from the flat length. It then builds a line or an arc from the view
 * model's arc value, shows it in one reused DirectShape, and replaces the previous topo points
 * with new, highlighted ones sampled along the curve. The curve, its shape element and the placed
 * points persist between calls, and Init must run before the first preview.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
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
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.SlopePathNS.SlopePathPreviewCreatorNS
{
    internal class SlopePathPreviewCreator : ISlopePathPreviewCreator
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
        /// Set by Init; every element created or deleted here belongs to this document.
        /// </summary>
        private Document _doc;
        /// <summary>
        /// Reused while still valid, so each new curve replaces the geometry of one element instead
        /// of adding another.
        /// </summary>
        private DirectShape _mainDirectShape;
        private Curve _mainCurve;
        /// <summary>
        /// Init and ResetTopoPoints set this to an empty list; CreateTopoPoints replaces it after
        /// deleting the points it held.
        /// </summary>
        private IList<ITopoPoint> _topoPoints;
        /// <summary>
        /// Only the first and last entries are used when the end elevation is set.
        /// </summary>
        private IList<XYZ> _iniPoints;

        public SlopePathPreviewCreator(
            ISlopePathLineIntersector lineIntersector, IRTreeXYZComparer comparer,
            IInterfaceManager interfaceManager, ITopoManager topoManager,
            ITopoPointsFactory topoPointsFactory, ITopoPointsDeleter topoPointsDeleter,
            ITemporaryPointsStorage temporaryPointsStorage, IDirectShapeCreator directShapeCreator)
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
        /// Returns 0 for a null curve, and also when no spline can be fitted through the projected
        /// points.
        /// </summary>
        public double GetFlatCurveLength(Curve curve)
        {
            if (curve == null)
                return 0.0;
            var flatCurve = FlatCurve(curve);
            return flatCurve == null ? 0.0 : flatCurve.Length;
        }

        public void CreateLinePreview()
        {
            var endPoints = SetElevationToEndPont(_iniPoints);
            // Document changes need an open transaction; the new length goes to the view model
            // only after the commit.
            using (var trans = new Transaction(_doc))
            {
                trans.Start("Create Line Preview");
                // The new _mainCurve is built first, so the points follow the curve of this call.
                CreateMainCurve(endPoints);
                CreateTopoPoints();
                _temporaryPointsStorage.UpdateAll();
                trans.Commit();
            }
            IoCContainer.ViewModelManager.SlopePathRecalculateValues(GetFlatCurveLength(_mainCurve));
        }

        private void CreateTopoPoints()
        {
            // The old points are deleted before the list is replaced, since replacing it first
            // would leave their elements untracked.
            DeletePreviousPoints();
            _topoPoints = CreateNewPoints();
            HighlightPoints();
        }

        private void HighlightPoints()
        {
            foreach (var point in _topoPoints)
                point.Highlight();
        }

        private IList<ITopoPoint> CreateNewPoints()
        {
            // Density 30 yields 31 evaluated points per span between crossings, each passed to the
            // factory as a topo point.
            return GetMidPoints(30).Select(s => _topoPointsFactory.GetTopoPoint(_doc, s, true)).ToList();
        }

        private void DeletePreviousPoints()
        {
            _topoPointsDeleter.Delete(_doc, _topoPoints);
        }

        private void CreateMainCurve(IList<XYZ> points)
        {
            _mainCurve = CreateCurve(points);
            // Without an arc value from the view model, nothing is drawn and the shape keeps its
            // previous geometry.
            if (_mainCurve == null)
                return;
            _interfaceManager.SetLineStyle(_mainCurve, InnerLineStyle.Preview);
            _mainDirectShape = GetOrCreateMainDirectShape();
            _directShapeCreator.SetShapeForAbsoluteVisibility(_mainDirectShape, new List<GeometryObject> { _mainCurve });
        }

        private Curve CreateCurve(IList<XYZ> points)
        {
            var arcCurve = IoCContainer.ViewModelManager.GetSlopePathArcCurve();
            if (arcCurve == null)
                return null;
            var value = arcCurve.Value;
            // A value near zero gives a straight line; any other value bends an arc by that
            // factor.
            if (!IsLine(value))
                return CreateAcrCurve(points, value);
            return CreateLineCurve(points);
        }

        public void Init(Document doc)
        {
            _doc = doc;
            _topoPoints = new List<ITopoPoint>();
        }

        public IList<ITopoPoint> GetMidPoints()
        {
            return _topoPoints;
        }

        public void SetIniPoints(IList<XYZ> points)
        {
            _iniPoints = points;
        }

        public void ResetMainCurve()
        {
            DeleteMainCurve();
        }

        /// <summary>
        /// Deletes the point elements but keeps the list, while ResetTopoPoints forgets the list
        /// without deleting anything.
        /// </summary>
        public void DeleteTopoPoints()
        {
            _topoPointsDeleter.Delete(_doc, _topoPoints);
        }

        private void DeleteMainCurve()
        {
            // Deleting an element needs a transaction opened by the caller; a shape never made or
            // already removed is skipped.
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
            // Projects the tessellated points to Z = 0, passes them through the comparer, and fits
            // a non-periodic Hermite spline; any exception from the fit yields null.
            var points = curve.Tessellate().Select(FlatPoint).ToList();
            IList<XYZ> comparedPoints = _comparer.InitialiseAndDistinct(points, 1.0, true);
            try
            {
                return HermiteSpline.Create(comparedPoints, false);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private XYZ FlatPoint(XYZ point)
        {
            return new XYZ(point.X, point.Y, 0.0);
        }

        /// <summary>
        /// A trial curve through the initial points measures the horizontal length, and the view
        /// model turns it into the end elevation. For example, with start (0,0,5), end (30,40,5)
        /// and a straight path, the flat length is 50 and the end becomes (30,40,e), where e is the
        /// view model's value for 50.
        /// </summary>
        private IList<XYZ> SetElevationToEndPont(IList<XYZ> endPoints)
        {
            var endPoint = endPoints.Last();
            Curve c = CreateCurve(endPoints);
            double currentLength = GetFlatCurveLength(c);
            double endElevation = IoCContainer.ViewModelManager.GetSlopePathGetEndElevation(currentLength);
            var newEndPoint = new XYZ(endPoint.X, endPoint.Y, endElevation);
            // Only the start and the raised end are returned, so any points between them are
            // dropped.
            return new List<XYZ> { endPoints.First(), newEndPoint };
        }

        private IList<XYZ> GetMidPoints(int density)
        {
            // With no curve built there is nothing to place points on.
            if (_mainCurve == null)
                return new List<XYZ>();
            // The topography is looked up again on each call and cast to TopographySurface before
            // the intersector receives it.
            var sketchId = _topoManager.GetTopoId();
            var toposolid = _doc.GetElement(sketchId) as TopographySurface;
            var parameters = _lineIntersector.GetIntersectionPoints(toposolid, _mainCurve);
            // The -1 of an unusable topography gives no crossings, so the whole curve is one span.
            if (parameters.Contains(-1))
                parameters = new List<double>();
            // Adds the curve start and end so the first and last spans reach them; the crossings
            // come in ascending order.
            parameters.Insert(0, 0.0);
            parameters.Add(1.0);
            // Passes density - 1 because the callee divides each span into density + 1 steps: 30
            // becomes 29, giving 30 steps.
            return CreateMidPointsForInter(_mainCurve, parameters, density - 1);
        }

        /// <summary>
        /// Samples each span between consecutive normalized parameters at equal steps, plus its
        /// end. For example, with density 29 and parameters [0, 0.5, 1], the step is 0.5/30; the
        /// first span gives 31 points, the second adds 30 after the shared point at 0.5, for 61 in
        /// total.
        /// </summary>
        private IList<XYZ> CreateMidPointsForInter(Curve mainCurve, IList<double> doubles, int density)
        {
            List<XYZ> result = new List<XYZ>();
            for (int i = 1; i < doubles.Count; i++)
            {
                double end = doubles[i];
                double start = doubles[i - 1];
                double step = (end - start) / (density + 1);

                // Spans under 0.1 of the normalized parameter are skipped; a crossing at 0.05
                // makes sampling start at 0.05 rather than at the curve start.
                if (Math.Abs(start - end) < 0.1)
                {
                    continue;
                }
                var subRes = Enumerable.Range(0, density + 1).Select(s => start + (step * s))
                   .Select(s => mainCurve.Evaluate(s, true)).ToList();
                subRes.Add(mainCurve.Evaluate(end, true));
                // Drops a span's first point when it matches the last one collected, so each
                // shared boundary appears once.
                if (result.Count > 0 && result[result.Count - 1].IsAlmostEqualTo(subRes[0])) subRes.RemoveAt(0);
                result.AddRange(subRes);
            }
            return result;
        }

        private DirectShape GetOrCreateMainDirectShape()
        {
            if (IsMainDirectShapeValid())
                return _mainDirectShape;

            return CreateDirestShape();
        }

        private bool IsMainDirectShapeValid()
        {
            return _mainDirectShape != null &&
                   _mainDirectShape.IsValidObject &&
                   !_mainDirectShape.Id.Equals(ElementId.InvalidElementId);
        }

        private DirectShape CreateDirestShape()
        {
            // New shapes go in the Cameras category and get their presentation type from the shape
            // creator.
            DirectShape ds = DirectShape.CreateElement(_doc, new ElementId(BuiltInCategory.OST_Cameras));
            _directShapeCreator.SetPresentationType(ds, true);
            return ds;
        }

        private bool IsLine(double arcCurve)
        {
            // Values within 0.001 of zero count as a straight path.
            return Math.Abs(arcCurve) < 0.001;
        }

        /// <summary>
        /// v1 is the chord and n is its horizontal unit normal (Z cross chord). The arc's third
        /// point is the chord midpoint moved by arcCurve times half the chord along -n. For
        /// example, ends (0,0,0) and (10,0,0) with arcCurve 1 give n = (0,1,0) and point (5,-5,0),
        /// a half circle; a negative value bends the arc to the other side.
        /// </summary>
        private Curve CreateAcrCurve(IList<XYZ> points, double arcCurve)
        {
            var v1 = points[1] - points[0];
            var normal = XYZ.BasisZ.CrossProduct(v1);
            var n = normal.Normalize();
            var center1 = points[0] + (v1) * 0.5;
            var l = center1.DistanceTo(points[0]);
            var point = center1 - n * arcCurve * l;
            return Arc.Create(points[0], points[1], point);
        }

        private Curve CreateLineCurve(IList<XYZ> points)
        {
            return Line.CreateBound(points[0], points[1]);
        }

        /// <summary>
        /// Same three checks as IsMainDirectShapeValid, used here to guard the deletion.
        /// </summary>
        private bool IsValid()
        {
            return _mainDirectShape != null &&
                   _mainDirectShape.IsValidObject &&
                   !_mainDirectShape.Id.Equals(ElementId.InvalidElementId);
        }
    }
}
