/*
 * Two data holders: one pairs a host id with boundary curves, the other an element id with its
 * host id, and the constructors only store their arguments.
 */
namespace ShapeByTopography
{
	using Autodesk.Revit.DB;

	public class ClOpeningInfo
	{
		public CurveArray BoundaryCurves;

		public ElementId HostId;

		public ClOpeningInfo(ElementId pHostId, CurveArray pBoundaryCurves)
		{
			this.HostId = pHostId;
			this.BoundaryCurves = pBoundaryCurves;
		}
	}

	public class ClRailItem
	{
		public ElementId Id;

		public ElementId HostId;

		public ClRailItem(ElementId newId, ElementId newHostId)
		{
			this.Id = newId;
			this.HostId = newHostId;
		}
	}
}
