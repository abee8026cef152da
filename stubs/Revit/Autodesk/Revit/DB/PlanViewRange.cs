// Stand-in for the host (Revit API): the range of a plan view: a level and an offset for each plane; the special levels are fixed negative ids.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class PlanViewRange
    {
        private readonly Dictionary<PlanViewPlane, (ElementId LevelId, double Offset)> _planes = new Dictionary<PlanViewPlane, (ElementId, double)>();

        /// <summary>Stand-in only: a copy, as the host hands out and takes in a view's range.</summary>
        internal PlanViewRange Copy()
        {
            var copy = new PlanViewRange();
            foreach (var plane in _planes)
                copy._planes[plane.Key] = plane.Value;
            return copy;
        }

        public ElementId GetLevelId(PlanViewPlane planViewPlane) => _planes.TryGetValue(planViewPlane, out var plane) ? plane.LevelId : ElementId.InvalidElementId;

        public double GetOffset(PlanViewPlane planViewPlane) => _planes.TryGetValue(planViewPlane, out var plane) ? plane.Offset : 0;

        public static ElementId LevelAbove => new ElementId(-2L);

        public static ElementId LevelBelow => new ElementId(-4L);

        public void SetLevelId(PlanViewPlane planViewPlane, ElementId levelId) => _planes[planViewPlane] = (levelId, GetOffset(planViewPlane));

        public void SetOffset(PlanViewPlane planViewPlane, double offset) => _planes[planViewPlane] = (GetLevelId(planViewPlane), offset);

        public static ElementId Unlimited => new ElementId(-1L);
    }
}
