using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Common.DTO.RevitFormDTONS.FilterDTONS;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.ToposolidFailurePreProcessorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsComparerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidElevationManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoSolidsAlignerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.Entities.MainSelectionProviderNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsAlignManagerNS.PointsAlignerNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS.FinishToposolidModifierNS
{
    /// <summary>
    /// Adjusts a finished toposolid so its points follow a reference surface: removes surplus
    /// points while keeping corners, adds missing points, then raises or lowers existing points.
    /// One instance holds the current document in _doc, so it must not run two calls at once.
    /// </summary>
    class FinishToposolidModifier : IFinishToposolidModifier
    {
        private readonly IPointsComparer _pointsComparer;
        private readonly IPointsAligner _pointsAligner;
        private readonly IToposolidFailurePreProcessor _toposolidFailurePreProcessor;
        private readonly IRTreeXYZComparer _rTreeXyzComparer;
        private readonly ITopoSolidsAligner _topoSolidsAligner;
        private readonly IToposolidElevationManager _toposolidElevationManager;
        private readonly ITopoPointsFactory _topoPointsFactory;
        private Document _doc;

        public FinishToposolidModifier(IPointsComparer pointsComparer,
            IPointsAligner pointsAligner, IToposolidFailurePreProcessor toposolidFailurePreProcessor,
            IRTreeXYZComparer rTreeXyzComparer, ITopoSolidsAligner topoSolidsAligner,
            IToposolidElevationManager toposolidElevationManager, ITopoPointsFactory topoPointsFactory)
        {
            _pointsComparer = pointsComparer;
            _pointsAligner = pointsAligner;
            _toposolidFailurePreProcessor = toposolidFailurePreProcessor;
            _rTreeXyzComparer = rTreeXyzComparer;
            _topoSolidsAligner = topoSolidsAligner;
            _toposolidElevationManager = toposolidElevationManager;
            _topoPointsFactory = topoPointsFactory;
        }

        /// <summary>
        /// Returns the slab shape editor failure flag as read right after the transaction starts,
        /// before points are added. A failure raised later in this call is not in the returned
        /// value.
        /// </summary>
        public bool ModifyPoints(ITopoElement topoSolidElement, ReferenceGeometry referenceGeometry)
        {
            // Must run first, because every helper below reads _doc.
            Initialise(topoSolidElement);
            // Captured before any deletion, so the later comparisons are measured against the
            // original point set.
            IList<XYZ> points = GetPointsFromToposolid(topoSolidElement);
            IList<XYZ> missedPoints = GetMissedPoints(referenceGeometry.AllPointsInsideSketch, points);
            IList<XYZ> cornerPoints = GetCornerPoints(topoSolidElement, missedPoints);
            // Corner points are excluded from deletion and are instead moved to the reference
            // elevation after the commit.
            List<XYZ> pointsToDelete = missedPoints.Except(cornerPoints).ToList();
            // Runs before the transaction below is opened.
            DeleteOrModifyPointsWithoutSketchModifying(topoSolidElement, pointsToDelete);

            using (Transaction trans = new Transaction(topoSolidElement.Document))
            {
                // The failure processor is attached before Start, so it sees failures raised while
                // points are added.
                SetFailureProcessor(trans);
                trans.Start("Modifying Toposolid");
                IList<XYZ> finPoints = GetNewPoints(referenceGeometry.AllPointsInsideSketch, points);
                bool res = _toposolidFailurePreProcessor.IsSlabShapeEditorFailed;

                topoSolidElement.TryToAddPointsInsideMain(finPoints);
                CheckForElevationModification(topoSolidElement, referenceGeometry.AllPointsInsideSketch);

                trans.Commit();

                // Runs after Commit, so it works on the shape that now holds the added points.
                ChangePointsElevation(cornerPoints, referenceGeometry, topoSolidElement);
                // Uses the point list taken before deletion. Points that were just added are
                // excluded, since they were created at their target elevation.
                IList<XYZ> points2 = GetPointsToChangeElevation(referenceGeometry.AllPointsInsideSketch, points, finPoints);
                FindIniPointAndModifyHeight(points2, topoSolidElement);

                return res;
            }
        }

        private double SketchElevation(ITopoElement topoSolidElement)
        {
            Toposolid topoSolid = _doc.GetElement(topoSolidElement.Id) as Toposolid;
            Sketch sketch = _doc.GetElement(topoSolid.SketchId) as Sketch;
            double elevation = sketch.SketchPlane.GetPlane().Origin.Z;
            return elevation;
        }

        private void CheckForElevationModification(ITopoElement topoSolidElement, IList<XYZ> finPoints)
        {
            Toposolid toposolid = _doc.GetElement(topoSolidElement.Id) as Toposolid;
            _toposolidElevationManager.CheckElevation(toposolid, finPoints);
        }

        private void AlignToInitialRefSurface(ITopoElement topoSolidElement, ReferenceGeometry referenceGeometry)
        {
            Toposolid toposolid = _doc.GetElement(topoSolidElement.Id) as Toposolid;
            if(toposolid is null) return;

            IList<XYZ> points = _topoSolidsAligner.Align(referenceGeometry.TopFaces, toposolid);

            referenceGeometry.AddToAllPoints(points);
            topoSolidElement.TryToAddPointsInsideMain(points);
        }


        /// <summary>
        /// Each target point is matched to the nearest existing toposolid point. A match is kept
        /// only when it lies closer than ModelConsts.FeetMeterCoefficient, and that match is given
        /// the target Z.
        /// </summary>
        private void FindIniPointAndModifyHeight(IList<XYZ> pointsToModifyHeight, ITopoElement topoSolidElement)
        {
            List<ITopoPoint> points = new List<ITopoPoint>();
            List<double> elevations = new List<double>();
            IList<XYZ> tSPoints = topoSolidElement.GetPoints();
            // Indexes the current points, which include those added in the transaction.
            _rTreeXyzComparer.InitialiseAndDistinct(tSPoints);
            foreach (var newPoint in pointsToModifyHeight)
            {
                XYZ nearest = _rTreeXyzComparer.Nearest(newPoint);
                // No nearest point, for example when the index is empty, means the target is
                // skipped.
                if(nearest is null) continue;
                if(nearest.DistanceTo(newPoint) >= ModelConsts.FeetMeterCoefficient) continue;

                points.Add(_topoPointsFactory.GetTopoPoint(_doc, nearest));
                elevations.Add(newPoint.Z);
            }
            // The points and elevations lists grow together, so index i in one matches index i in
            // the other.
            topoSolidElement.ChangePointsElevation(points, elevations);
        }

        /// <summary>
        /// Only points where the reference surface gives an elevation, and where that elevation
        /// differs from the current Z by more than ModelConsts.FeetMeterCoefficient, are changed.
        /// For example, with a threshold of 0.1, a point at Z 10.0 with a reference of 10.05 is
        /// left alone.
        /// </summary>
        private void ChangePointsElevation(IList<XYZ> points, ReferenceGeometry referenceGeometry, ITopoElement topoSolidElement)
        {
            if(!points.Any()) return;

            IList<double?> elevations = _pointsAligner.Align(points, referenceGeometry.TopFaces);

            // The index is paired with each point because elevations lines up with points by
            // position.
            List<(XYZ,int)> pointsWithElevations = points.Select((s,index)=>(s,index))
                .Where(x=>elevations[x.Item2].HasValue)
                .Where(x=>Math.Abs(x.Item1.Z- elevations[x.Item2].Value)>ModelConsts.FeetMeterCoefficient)
                .ToList();
            if(!pointsWithElevations.Any()) return;
            var topoPoints = pointsWithElevations.Select(s => s.Item1).Select(s => _topoPointsFactory.GetTopoPoint(_doc, s)).ToList();
            List<double> elevationsToApply = pointsWithElevations.Select(s=>elevations[s.Item2].Value).ToList();

            topoSolidElement.ChangePointsElevation(topoPoints, elevationsToApply);
        }

        private IList<XYZ> GetPointsToChangeElevation(IList<XYZ> finPoints, IList<XYZ> iniPoints, IList<XYZ> pointsToAdd)
        {
            return finPoints.Except(pointsToAdd).ToList();
        }

        private void Initialise(ITopoElement topoSolidElement)
        {
            _doc = topoSolidElement.Document;
        }

        private IList<XYZ> GetPointsFromToposolid(ITopoElement topoSolidElement)
        {
            return topoSolidElement.GetPoints();
        }

        private IList<XYZ> GetMissedPoints(IList<XYZ> currentPoints, IList<XYZ> iniPoints)
        {
            // Uses the wider ModelConsts.PointsAlignExceededRang tolerance, unlike the additions
            // and height matches, which use FeetMeterCoefficient.
            return _pointsComparer.GetMissed(currentPoints, iniPoints, true, ModelConsts.PointsAlignExceededRang);
        }

        private IList<XYZ> GetCornerPoints(ITopoElement topoSolidElement, IList<XYZ> missedPoints)
        {
            return topoSolidElement.GetCornerPoints(missedPoints);
        }

        private void DeleteOrModifyPointsWithoutSketchModifying(ITopoElement topoSolidElement, IList<XYZ> pointsToDelete)
        {
            if(!pointsToDelete.Any()) return;
            topoSolidElement.DeletePointsWithoutSketchModifying(pointsToDelete);
        }

        private IList<XYZ> GetNewPoints(IList<XYZ> finPoints, IList<XYZ> iniPoints)
        {
            return _pointsComparer.GetMissed(iniPoints, finPoints, true, ModelConsts.FeetMeterCoefficient);
        }

        private void SetFailureProcessor(Transaction trans)
        {
            _toposolidFailurePreProcessor.Set(trans);
        }
    }
}
