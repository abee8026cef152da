/*
 * Holds the points, vectors, lengths and elevations that describe one side of a ramp, with an
 * extra step that pushes two of them out to a boundary. Every member is a plain get/set pair over
 * a private field. The parameterless constructor leaves every point null and every number zero, so
 * callers fill in what they need. `ExtendToBoundary` reads `SideFlareOnEdge`, `StartingPointBot`
 * and `RunningLength`, so those must be set before it is called. Its results go into
 * `ExtendFlareOnEdge` and `ExtendStartBot`.
 */
using Autodesk.Revit.DB;
using CurbRampCreator.Common;
using CurbRampCreator.Entities.FullSolidization.RampSegmentsInfo;
using System.Collections.Generic;
using Point = Autodesk.Revit.DB.XYZ;

namespace CurbRampCreator.Entities
{
    public class OneSidePoints
    {
        public Point StartingPointTop { get => startingPointTop; set => startingPointTop = value; }
        public Point StartingPointBot { get => startingPointBot; set => startingPointBot = value; }
        public Point RampRunning { get => rampRunning; set => rampRunning = value; }
        /// <summary>
        /// Typed as a point but named as a direction. Like every member, it is only stored here and
        /// not normalised or checked.
        /// </summary>
        public Point RampRunningVector { get => rampRunningVector; set => rampRunningVector = value; }
        public Point RampRunningTangent { get => rampRunningTangent; set => rampRunningTangent = value; }
        public double RunningElevation { get => runningElevation; set => runningElevation = value; }
        public double RunningLength { get => runningLength; set => runningLength = value; }
        public Point CenterSideFlareOnFace { get => centerSideFlareOnFace; set => centerSideFlareOnFace = value; }
        public Point CenterSideFlareOnFaceNegate { get => centerSideFlareOnFaceNegate; set => centerSideFlareOnFaceNegate = value; }
        public Point SideFlareOnEdge { get => sideFlareOnEdge; set => sideFlareOnEdge = value; }
        public double FlareElevation { get => flareElevation; set => flareElevation = value; }
        public double FlareLength { get => flareLength; set => flareLength = value; }
        /// <summary>
        /// A plain number stored as given; nothing in this class relates it to any curve.
        /// </summary>
        public double ParameterOnEdge { get => parameterOnEdge; set => parameterOnEdge = value; }
        public Point PointForSearchingFromCenter { get => pointForSearchingFromCenter; set => pointForSearchingFromCenter = value; }
        public Point PointForSearchingFromCenterProjected { get => pointForSearchingFromCenterProjected; set => pointForSearchingFromCenterProjected = value; }
        public Point PointForSearchingFromCenterNegate { get => pointForSearchingFromCenterNegate; set => pointForSearchingFromCenterNegate = value; }
        public Point PointForSearchingFromCenterProjectedNegate { get => pointForSearchingFromCenterProjectedNegate; set => pointForSearchingFromCenterProjectedNegate = value; }
        public Point PointForSearchingFromStartingBot { get => pointForSearchingFromStartingBot; set => pointForSearchingFromStartingBot = value; }
        public Point PointForSearchingFromStartingBotProjected { get => pointForSearchingFromStartingBotProjected; set => pointForSearchingFromStartingBotProjected = value; }
        public Point ConnectionTarget { get => connectionTarget; set => connectionTarget = value; }
        public Point FromCenterNegateToRunningPointProjected { get => fromCenterNegateToRunningPointProjected; set => fromCenterNegateToRunningPointProjected = value; }
        public Point FromCenterToStartingPointProjected { get => fromCenterToStartingPointProjected; set => fromCenterToStartingPointProjected = value; }
        /// <summary>
        /// Left null until `ExtendToBoundary` runs, then overwritten on every call.
        /// </summary>
        public Point ExtendStartBot { get => extendStartBot; set => extendStartBot = value; }
        public Point ExtendFlareOnEdge { get => extendFlareOnEdge; set => extendFlareOnEdge = value; }
        public Point TempStartBot { get => tempStartBot; set => tempStartBot = value; }
        public Point TempFlareOnEdge { get => tempFlareOnEdge; set => tempFlareOnEdge = value; }

        private double parameterOnEdge;
        private Point startingPointTop;
        private Point startingPointBot;
        private Point rampRunning;
        private Point centerSideFlareOnFace;
        private Point centerSideFlareOnFaceNegate;
        private Point sideFlareOnEdge;
        private Point pointForSearchingFromCenter;
        private Point pointForSearchingFromCenterProjected;
        private Point pointForSearchingFromCenterNegate;
        private Point pointForSearchingFromCenterProjectedNegate;
        private Point pointForSearchingFromStartingBot;
        private Point pointForSearchingFromStartingBotProjected;
        private Point connectionTarget;
        private Point rampRunningVector;
        private Point rampRunningTangent;

        private Point extendStartBot;
        private Point extendFlareOnEdge;
        private Point tempStartBot;
        private Point tempFlareOnEdge;
        private double runningElevation;
        private double flareElevation;
        private double runningLength;
        private double flareLength;
        private Point fromCenterNegateToRunningPointProjected;
        private Point fromCenterToStartingPointProjected;

        /// <summary>
        /// Creates an empty holder; nothing is computed until properties are assigned.
        /// </summary>
        public OneSidePoints()
        {

        }
        /// <summary>
        /// `allSketchCurves` is passed through unchanged as the boundary for both extensions. Both
        /// use the same `RunningLength`, so the two points are pushed against one shared set of
        /// curves with one length.
        /// </summary>
        public void ExtendToBoundary(List<Curve> allSketchCurves)
        {
            // Reads `SideFlareOnEdge`, so setting that property later does not update this value
            // until the method is called again.
            ExtendFlareOnEdge = GeomUtils.ExtendPointsToBoundary(SideFlareOnEdge, RunningLength, allSketchCurves);
            ExtendStartBot = GeomUtils.ExtendPointsToBoundary(StartingPointBot, RunningLength, allSketchCurves);
        }
    }
}
