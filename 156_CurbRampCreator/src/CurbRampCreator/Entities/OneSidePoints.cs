/*
 * Holds the points, directions and distances worked out for one side of a ramp, as settable
 * properties with no validation. It also offers one step that pushes two of those points out to
 * the sketch boundary. Other code fills the properties first. ExtendToBoundary then reads
 * SideFlareOnEdge, StartingPointBot and RunningLength and writes the two Extend* results.
 */
using Autodesk.Revit.DB;
using CurbRampCreator.Common;
using System.Collections.Generic;

namespace CurbRampCreator.Entities
{
    public class OneSidePoints
    {
        private XYZ _startingPointTop;
        private XYZ _startingPointBot;
        private XYZ _endingPoint;
        private XYZ _rampEdgeVector;
        private XYZ _rampRunningNormalVector;
        private double _elevationFromSketchPlane;
        private double _lengthFromEdge;
        private XYZ _centerSideFlare;
        private XYZ _centerSideFlareNegate;
        private XYZ _sideFlareEdge;
        private double _flareElevation;
        private double _flareLength;
        private double _parameterOnEdge;
        private XYZ _pointForSearchingFromCenter;
        private XYZ _pointForSearchingFromCenterProjected;
        private XYZ _pointForSearchingFromCenterNegate;
        private XYZ _pointForSearchingFromCenterProjectedNegate;
        private XYZ _pointForSearchingFromStartingBot;
        private XYZ _pointForSearchingFromStartingBotProjected;
        private XYZ _connectionTarget;
        private XYZ _fromCenterNegateToRunningPointProjected;
        private XYZ _fromCenterToStartingPointProjected;
        private XYZ _extendToBoundaryStartBot;
        private XYZ _extendToBoundaryFlareOnEdge;
        private XYZ _tempStartBot;
        private XYZ _tempFlareOnEdge;

        /// <summary>
        /// All fields start as null or 0 and stay that way until a caller sets them.
        /// </summary>
        public OneSidePoints()
        { }

        /// <summary>
        /// Both points are passed to GeomUtils.ExtendPointsToBoundary with the same running length
        /// and the same curve list. The results overwrite ExtendFlareOnEdge and ExtendStartBot.
        /// Neither call reads the other's output, so their order does not matter.
        /// </summary>
        public void ExtendToBoundary(List<Curve> allSketchCurves)
        {
            ExtendFlareOnEdge = GeomUtils.ExtendPointsToBoundary(SideFlareOnEdge, _lengthFromEdge, allSketchCurves);
            ExtendStartBot = GeomUtils.ExtendPointsToBoundary(StartingPointBot, _lengthFromEdge, allSketchCurves);
        }

        public XYZ StartingPointTop { get => _startingPointTop; set => _startingPointTop = value; }
        public XYZ StartingPointBot { get => _startingPointBot; set => _startingPointBot = value; }
        /// <summary>
        /// Several properties are backed by fields with different names. RampRunning stores
        /// _endingPoint, RampRunningVector stores _rampRunningNormalVector, RampRunningTangent
        /// stores _rampEdgeVector, RunningElevation stores _elevationFromSketchPlane and
        /// RunningLength stores _lengthFromEdge. ExtendToBoundary reads _lengthFromEdge directly,
        /// so it uses whatever was set through RunningLength.
        /// </summary>
        public XYZ RampRunning { get => _endingPoint; set => _endingPoint = value; }
        public XYZ RampRunningVector { get => _rampRunningNormalVector; set => _rampRunningNormalVector = value; }
        public XYZ RampRunningTangent { get => _rampEdgeVector; set => _rampEdgeVector = value; }
        public double RunningElevation { get => _elevationFromSketchPlane; set => _elevationFromSketchPlane = value; }
        public double RunningLength { get => _lengthFromEdge; set => _lengthFromEdge = value; }
        public XYZ CenterSideFlareOnFace { get => _centerSideFlare; set => _centerSideFlare = value; }
        public XYZ CenterSideFlareOnFaceNegate { get => _centerSideFlareNegate; set => _centerSideFlareNegate = value; }
        public XYZ SideFlareOnEdge { get => _sideFlareEdge; set => _sideFlareEdge = value; }
        public double FlareElevation { get => _flareElevation; set => _flareElevation = value; }
        public double FlareLength { get => _flareLength; set => _flareLength = value; }
        public double ParameterOnEdge { get => _parameterOnEdge; set => _parameterOnEdge = value; }
        public XYZ PointForSearchingFromCenter { get => _pointForSearchingFromCenter; set => _pointForSearchingFromCenter = value; }
        public XYZ PointForSearchingFromCenterProjected { get => _pointForSearchingFromCenterProjected; set => _pointForSearchingFromCenterProjected = value; }
        public XYZ PointForSearchingFromCenterNegate { get => _pointForSearchingFromCenterNegate; set => _pointForSearchingFromCenterNegate = value; }
        public XYZ PointForSearchingFromCenterProjectedNegate { get => _pointForSearchingFromCenterProjectedNegate; set => _pointForSearchingFromCenterProjectedNegate = value; }
        public XYZ PointForSearchingFromStartingBot { get => _pointForSearchingFromStartingBot; set => _pointForSearchingFromStartingBot = value; }
        public XYZ PointForSearchingFromStartingBotProjected { get => _pointForSearchingFromStartingBotProjected; set => _pointForSearchingFromStartingBotProjected = value; }
        public XYZ ConnectionTarget { get => _connectionTarget; set => _connectionTarget = value; }
        public XYZ FromCenterNegateToRunningPointProjected { get => _fromCenterNegateToRunningPointProjected; set => _fromCenterNegateToRunningPointProjected = value; }
        public XYZ FromCenterToStartingPointProjected { get => _fromCenterToStartingPointProjected; set => _fromCenterToStartingPointProjected = value; }
        /// <summary>
        /// These are backed by _extendToBoundaryStartBot and _extendToBoundaryFlareOnEdge. Within
        /// this class they are written only by ExtendToBoundary or by callers through the setters.
        /// </summary>
        public XYZ ExtendStartBot { get => _extendToBoundaryStartBot; set => _extendToBoundaryStartBot = value; }
        public XYZ ExtendFlareOnEdge { get => _extendToBoundaryFlareOnEdge; set => _extendToBoundaryFlareOnEdge = value; }
        /// <summary>
        /// Neither Temp property is read or written by any code in this class.
        /// </summary>
        public XYZ TempStartBot { get => _tempStartBot; set => _tempStartBot = value; }
        public XYZ TempFlareOnEdge { get => _tempFlareOnEdge; set => _tempFlareOnEdge = value; }
    }
}
