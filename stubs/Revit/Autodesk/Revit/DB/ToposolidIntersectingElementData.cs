// Stand-in for the host (Revit API): one element that meets a toposolid, and how.
namespace Autodesk.Revit.DB
{
    public class ToposolidIntersectingElementData
    {
        internal ToposolidIntersectingElementData(ElementId intersectingElementId, IntersectionType intersectionType)
        {
            IntersectingElementId = intersectingElementId;
            IntersectionType = intersectionType;
        }

        public ElementId IntersectingElementId { get; }
        public IntersectionType IntersectionType { get; }
    }
}
