/*
 * Builds a preview for inserting points along a path over a topography. From two picked points it
 * makes a straight line or an arc, shows it as a DirectShape, and samples points along it; these
 * become highlighted topo points. Sampling splits the curve at the normalized parameters where it
 * crosses the topo manager's curves, then spaces points evenly inside each piece. Init must run
 * first to supply the document and an empty point list. The shape is reused while it is valid and
 * recreated otherwise, and each regeneration hands the previous topo points to the deleter before
 * making new ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DirectShapeCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointIdsStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsDeleterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsFactoryNS;
using UltimateTopographyEditTool.Entities.InsertMidPointsNS;
using UltimateTopographyEditTool.Entities.InsertMidPointsNS.InsertMidPointsLinesIntersectorNS;

namespace UltimateTopographyEditTool.Entities.InsertMidPointsNS.InsertMidPointsPreviewCreatorNS
{
    /// <inheritdoc />
    internal class InsertMidPointsPreviewCreator : IInsertMidPointsPreviewCreator
    {
        private readonly IInsertMidPointsLinesIntersector _linesIntersector;
        private readonly IInterfaceManager _interfaceManager;
        private readonly ITopoManager _topoManager;
        private readonly ITopoPointsFactory _topoPointsFactory;
        private readonly ITopoPointsDeleter _topoPointsDeleter;
        private readonly ITemporaryPointsStorage _temporaryPointsStorage;
        private readonly IDirectShapeCreator _directShapeCreator;

        //fields:
        private Document _doc;
        /// <summary>
        /// Preview shape holding _mainCurve, kept between calls and reused as long as IsValid
        /// holds.
        /// </summary>
        private DirectShape _mainDirectShape;
        /// <summary>
        /// Points from the latest generation; the next generation and DeleteTopoPoints pass this
        /// same list to the deleter.
        /// </summary>
        private IList<ITopoPoint> _topoPoints;
        private IList<XYZ> _points;
        /// <summary>
        /// Line or arc between the two picked points, sampled with normalized parameters: 0 at the
        /// first point, 1 at the second.
        /// </summary>
        private Curve _mainCurve;


        //methods:
        public InsertMidPointsPreviewCreator(
            IInsertMidPointsLinesIntersector linesIntersector,
            IInterfaceManager interfaceManager,
            ITopoManager topoManager,
            ITopoPointsFactory topoPointsFactory,
            ITopoPointsDeleter topoPointsDeleter,
            ITemporaryPointsStorage temporaryPointsStorage,
            IDirectShapeCreator directShapeCreator)
        {
            _linesIntersector = linesIntersector;
            _interfaceManager = interfaceManager;
            _topoManager = topoManager;
            _topoPointsFactory = topoPointsFactory;
            _topoPointsDeleter = topoPointsDeleter;
            _temporaryPointsStorage = temporaryPointsStorage;
            _directShapeCreator = directShapeCreator;
        }

        private void CreateTopoPoints(int density)
        {
            // The old list must go to the deleter before the field is replaced, otherwise the
            // deleter would receive the new points.
            DeletePreviousPoints();
            _topoPoints = CreateNewPoints(density);
            HighlightTopoPoints();
        }

        private void HighlightTopoPoints()
        {
            foreach (ITopoPoint topoPoint in _topoPoints)
            {
                topoPoint.Highlight();
            }
        }

        private IList<ITopoPoint> CreateNewPoints(int density)
        {
            IList<Curve> flatCurves = _topoManager.GetFlatCurves();
            return GetMidPoints(_mainCurve, density, flatCurves)
              .Select(s => _topoPointsFactory.GetTopoPoint(_doc, s, true))
              .ToList();
        }

        private void DeletePreviousPoints()
        {
            _topoPointsDeleter.Delete(_doc, _topoPoints);
        }

        private void CreateMainCurve(IList<XYZ> points, double arcCurve)
        {
            // An arcCurve within ZeroEpsilon of zero gives a straight line; any other value bends
            // an arc whose bulge and side follow its magnitude and sign.
            _mainCurve = IsLine(arcCurve)
              ? CreateLineCurve(points)
              : CreateAcrCurve(points, arcCurve);
            // With no curve the existing shape is left as it was.
            if (_mainCurve == null)
            {
                return;
            }

            _interfaceManager.SetLineStyle(_mainCurve, InnerLineStyle.InnerArcPreviewStyle);
            _mainDirectShape = GetOrCreateMainDirectShape();
            _directShapeCreator.SetShapeForAbsoluteVisibility(_mainDirectShape, new List<GeometryObject> {_mainCurve});
        }

        private IList<XYZ> GetMidPoints(Curve mainCurve, int density, IList<Curve> flatCurves)
        {
            // Parameters are read as normalized positions on mainCurve, since both sampling paths
            // evaluate with normalized set to true.
            IList<double> doubles = _linesIntersector.GetIntersectionPoints(flatCurves, mainCurve);
            if (!CheckIsAnyMidPoints(doubles))
            {
                return CreateMidPoints(mainCurve, density);
            }

            // Wrapping the crossings with 0 and 1 makes consecutive pairs cover the whole curve,
            // e.g. one crossing at 0.4 gives bounds [0, 0.4, 1].
            IList<double> bounds = new[] { 0.0 }.Concat(doubles).Concat(new[] { 1.0 }).ToList();
            // Passing density - 1 makes the step below divide each interval into density parts,
            // matching the uncut case.
            return CreateMidPointsForInter(mainCurve, bounds, density - 1);
        }

        private IList<XYZ> CreateMidPointsForInter(Curve mainCurve, IList<double> doubles, int density)
        {
            List<XYZ> acc = new List<XYZ>();
            for (int i = 1; i < doubles.Count; i++)
            {
                double start = doubles[i - 1];
                double end = doubles[i];
                double step = (end - start) / (density + 1);
                // Zero-length intervals, from repeated parameters or crossings at 0 or 1, add no
                // points.
                if (Math.Abs(start - end) < MathConstants.Epsilon)
                {
                    continue;
                }
                // Example: density 2 and bounds [0, 0.4, 1] give an inner density of 1; the first
                // interval yields 0 and 0.2 plus its end 0.4, the second 0.4 and 0.7 plus 1.
                var values = Enumerable.Range(0, density + 1)
                  .Select(s => start + (step * s))
                  .Select(s => mainCurve.Evaluate(s, true)).ToList();
                // Neighbouring intervals share a bound, so each interior bound appears both as one
                // interval's end and the next one's start.
                values.Add(mainCurve.Evaluate(end, true));
                acc.AddRange(values);
            }

            return acc;
        }

        private bool CheckIsAnyMidPoints(IList<double> doubles)
        {
            // Only crossings strictly inside the curve count; hits at either end do not split it.
            return doubles.Any(x => x > MathConstants.Epsilon && x < 1 - MathConstants.Epsilon);
        }

        private IList<XYZ> CreateMidPoints(Curve mainCurve, int density)
        {
            double start = 0;
            double end = 1;
            // Example: density 3 gives step 0.25 and parameters 0, 0.25, 0.5, 0.75, then the end
            // point, five points in all.
            double step = (end - start) / (density + 1);
            var values = Enumerable.Range(0, density + 1)
              .Select(s => step * s)
              .Select(s => mainCurve.Evaluate(s, true))
              .ToList();
            values.Add(mainCurve.GetEndPoint(1));
            return values;
        }

        private DirectShape GetOrCreateMainDirectShape()
        {
            // A valid shape is reused and only its geometry is replaced, so repeated previews do
            // not pile up elements.
            if (IsValid())
            {
                return _mainDirectShape;
            }

            return CreateDirestShape();
        }

        private DirectShape CreateDirestShape()
        {
            // Creating an element in Revit needs an open transaction on _doc. The caller stores
            // the result in _mainDirectShape.
            DirectShape directShape = DirectShape.CreateElement(_doc, new ElementId(BuiltInCategory.OST_TopographySurface));
            _directShapeCreator.SetPresentationType(directShape, true);
            return directShape;
        }

        private Curve CreateAcrCurve(IList<XYZ> points, double arcCurve)
        {
            // Example: (0,0,0) to (10,0,0) gives axis Z×X = (0,1,0), midpoint (5,0,0) and radius
            // 5. With arcCurve 0.5 the point on the arc is (5,-2.5,0); with arcCurve 1 the arc is
            // a semicircle.
            var deltaXyz = points[1] - points[0];
            // The cross product with Z gives a horizontal direction perpendicular to the chord,
            // along which the arc's middle point is moved.
            var axis = XYZ.BasisZ.CrossProduct(deltaXyz).Normalize();
            var midPoint = points[0] + deltaXyz * 0.5;
            double radius = midPoint.DistanceTo(points[0]);
            XYZ lastPoint = midPoint - axis * arcCurve * radius;
            return Arc.Create(points[0], points[1], lastPoint);
        }

        private Curve CreateLineCurve(IList<XYZ> points)
        {
            return Line.CreateBound(points[0], points[1]);
        }

        private bool IsLine(double arcCurve)
        {
            return Math.Abs(arcCurve) < MathConstants.ZeroEpsilon;
        }

        /// <inheritdoc />
        IList<ITopoPoint> IInsertMidPointsPreviewCreator.GetPoints()
        {
            // Returns the field itself, so later resets or regenerations are not reflected in a
            // list already handed out.
            return _topoPoints;
        }

        /// <inheritdoc />
        public void Init(Document doc)
        {
            _doc = doc;
            _topoPoints = new List<ITopoPoint>();
        }

        /// <inheritdoc />
        public void ResetTopoPoints()
        {
            // Only drops the references; the points are not passed to the deleter, unlike
            // DeleteTopoPoints.
            _topoPoints = new List<ITopoPoint>();
        }

        /// <inheritdoc />
        public void ResetMainCurve()
        {
            DeleteMainCurve();
        }

        private void DeleteMainCurve()
        {
            if (!IsValid())
            {
                return;
            }

            // The field is not cleared here; later IsValid checks rely on IsValidObject becoming
            // false after the element is deleted.
            _doc.Delete(_mainDirectShape.Id);
        }

        /// <inheritdoc />
        public void DeleteTopoPoints()
        {
            _topoPointsDeleter.Delete(_doc, _topoPoints);
        }

        /// <inheritdoc />
        public void SetIniPoints(IList<XYZ> points)
        {
            _points = points;
        }

        /// <inheritdoc />
        public void ResetIniPoints()
        {
            // Replaces the stored points with an empty list instead of null.
            _points = new List<XYZ>();
        }

        /// <inheritdoc />
        public void Delete()
        {
            if (IsValid())
            {
                _doc.Delete(_mainDirectShape.Id);
            }
        }

        private bool IsValid()
        {
            // The shape counts as usable only if it exists, its managed object is still valid, and
            // its id is a real element id.
            if (_mainDirectShape != null)
            {
                if (_mainDirectShape.IsValidObject)
                {
                    return !_mainDirectShape.Id.Equals(ElementId.InvalidElementId);
                }
            }

            return false;
        }
    }
}
