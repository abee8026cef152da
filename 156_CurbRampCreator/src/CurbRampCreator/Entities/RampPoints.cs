using System.Collections.Generic;

namespace CurbRampCreator.Entities
{
    /// <summary>
    /// The points of both sides of one curb ramp; the left side is the first pick along the edge
    /// unless IsLeftFirst says otherwise.
    /// </summary>
    public class RampPoints
    {
        public OneSidePoints LeftSide { get; set; }
        public OneSidePoints RightSide { get; set; }
        public bool IsLeftFirst { get; set; }

        /// <summary>
        /// Set by ExtendToBoundary: the side points then reach the host's sketch boundary.
        /// </summary>
        public bool IsExtended { get; private set; }

        public void ExtendToBoundary(List<Autodesk.Revit.DB.Curve> allSketchCurves)
        {
            LeftSide.ExtendToBoundary(allSketchCurves);
            RightSide.ExtendToBoundary(allSketchCurves);
            IsExtended = true;
        }

        /// <summary>
        /// Keeps the real bottom start and flare points in the Temp fields and puts the points
        /// extended to the sketch boundary in their place, so the solids that find the sketch
        /// points to delete reach the boundary.
        /// </summary>
        public void TemporaryReplacingRealPointsWithSketchPoints()
        {
            foreach (var side in new[] { LeftSide, RightSide })
            {
                side.TempStartBot = side.StartingPointBot;
                side.TempFlareOnEdge = side.SideFlareOnEdge;
                side.StartingPointBot = side.ExtendStartBot ?? side.StartingPointBot;
                side.SideFlareOnEdge = side.ExtendFlareOnEdge ?? side.SideFlareOnEdge;
            }
        }
    }
}
