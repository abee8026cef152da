/*
 * Lists eleven view types and gives each one an index.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

internal static partial class ViewTypeMaps
{
	static ViewTypeMaps()
	{
		ViewTypeMaps.viewTypes = new HashSet<ViewType>
		{
			ViewType.ThreeD,
			ViewType.FloorPlan,
			ViewType.Section,
			ViewType.CeilingPlan,
			ViewType.AreaPlan,
			ViewType.Elevation,
			ViewType.Legend,
			ViewType.DraftingView,
			ViewType.EngineeringPlan,
			ViewType.Detail,
			ViewType.Walkthrough
		};
		// Each view type maps to the position at which the set enumerates it, so the indexes run 0
		// through 10 with no repeats; a view type outside the set has no entry.
		ViewTypeMaps.viewTypeOrder = ViewTypeMaps.viewTypes.Select((ViewType x, int i) => new
		{
			x,
			i
		}).ToDictionary(x => x.x, x => x.i);
	}

	private static readonly HashSet<ViewType> viewTypes;

	private static readonly Dictionary<ViewType, int> viewTypeOrder;
}
