using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace CurbRampCreator.Entities
{
    /// <summary>
    /// The stretches of a straight picked edge whose slab vertices get interpolated heights: each
    /// side's flare, from its flare point on the edge to its bottom start point, and the ramp
    /// bottom between the two start points, in the order of the picks along the edge (a stretch
    /// whose second parameter is the smaller one wraps past the edge's end).
    /// </summary>
    public class TempDataForInterpolation
    {
        public TempDataForInterpolation(RampPoints rampPoints, DataFromSelection dataFromSelection)
        {
            Curve edge = dataFromSelection.PickedEdge;
            OneSidePoints first = rampPoints.IsLeftFirst ? rampPoints.LeftSide : rampPoints.RightSide;
            OneSidePoints second = rampPoints.IsLeftFirst ? rampPoints.RightSide : rampPoints.LeftSide;
            Intervals = new List<(TempPointForInterpolationData, TempPointForInterpolationData)>
            {
                Interval(edge, first.SideFlareOnEdge, first.StartingPointBot),
                Interval(edge, first.StartingPointBot, second.StartingPointBot),
                Interval(edge, second.StartingPointBot, second.SideFlareOnEdge)
            };
        }

        /// <summary>
        /// Pairs of (first point, second point) along the edge.
        /// </summary>
        public List<(TempPointForInterpolationData, TempPointForInterpolationData)> Intervals { get; }

        private static (TempPointForInterpolationData, TempPointForInterpolationData) Interval(Curve edge, XYZ a, XYZ b)
        {
            return (new TempPointForInterpolationData(a, edge.Project(a).Parameter),
                new TempPointForInterpolationData(b, edge.Project(b).Parameter));
        }
    }
}
