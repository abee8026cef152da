// Stand-in for the host (Revit API): the range of a plan view: a level and an offset for each plane.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class PlanViewRange
    {
        private readonly Dictionary<PlanViewPlane, (ElementId LevelId, double Offset)> _planes = new Dictionary<PlanViewPlane, (ElementId, double)>();

        public ElementId GetLevelId(PlanViewPlane planViewPlane) => _planes.TryGetValue(planViewPlane, out var plane) ? plane.LevelId : ElementId.InvalidElementId;

        public double GetOffset(PlanViewPlane planViewPlane) => _planes.TryGetValue(planViewPlane, out var plane) ? plane.Offset : 0;

        public void SetLevelId(PlanViewPlane planViewPlane, ElementId levelId) => _planes[planViewPlane] = (levelId, GetOffset(planViewPlane));

        public void SetOffset(PlanViewPlane planViewPlane, double offset) => _planes[planViewPlane] = (GetLevelId(planViewPlane), offset);
    }
}
