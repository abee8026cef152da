/*
 * Sorts geometry objects by their runtime type and keeps, for each type, a list of
 * CurveProjectorBase items built from that type's group. GroupFilterCache holds delegate slots
 * over pairs of a projector and a nullable distance, and slots that turn projectors or dictionary
 * entries into curves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

internal sealed partial class CurveGroupBuilder
{
	/// <summary>
	/// Keyed by GetType() of each object, so two subclasses of one base class land under separate
	/// keys. Each key appears once, because it comes from a group.
	/// </summary>
	private readonly IDictionary<System.Type, IList<CurveProjectorBase>> projectorsByType;

	public CurveGroupBuilder(IList<GeometryObject> geometryObjects)
	{
		// The query groups the objects by runtime type; ToDictionary then takes each key from the
		// selector on GroupFilterCache.Instance and builds each list through BuildProjectors from
		// the whole group. Example: two Line objects and one Arc give two entries, with Line built
		// from two objects and Arc from one. An empty list gives an empty dictionary, while a null
		// element throws at GetType().
		projectorsByType = (from GeometryObject geO in geometryObjects
			group geO by geO.GetType()).ToDictionary(GroupFilterCache.Instance.SelectType, BuildProjectors);
	}

	private sealed class PointContextThree
	{
		public XYZ point;
	}

	[Serializable]
	private sealed partial class GroupFilterCache
	{
		public static readonly GroupFilterCache Instance = new GroupFilterCache();

		public static Func<GeometryObject, System.Type> GeometryTypeSelector;

		public static Func<IGrouping<System.Type, GeometryObject>, System.Type> GroupTypeSelector;

		public static Func<CurveProjectorBase, bool> ItemFilter;

		public static Func<(CurveProjectorBase projector, double? distance), bool> HasPositiveLength;

		public static Func<(CurveProjectorBase projector, double? distance), bool> HasValidLength;

		public static Func<(CurveProjectorBase projector, double? distance), (CurveProjectorBase projector, double? distance), (CurveProjectorBase projector, double? distance)> CombineLengths;

		public static Func<IList<CurveProjectorBase>, IEnumerable<CurveProjectorBase>> FlattenItems;

		public static Func<(CurveProjectorBase projector, double? distance), bool> IsFiniteLength;

		public static Func<(CurveProjectorBase projector, double? distance), bool> IsNotEmpty;

		public static Func<(CurveProjectorBase projector, double? distance), (CurveProjectorBase projector, double? distance), (CurveProjectorBase projector, double? distance)> MergeLengths;

		public static Func<CurveProjectorBase, IEnumerable<Autodesk.Revit.DB.Curve>> ToCurves;

		public static Func<KeyValuePair<System.Type, IList<CurveProjectorBase>>, IEnumerable<Autodesk.Revit.DB.Curve>> GroupToCurves;
	}

	private sealed class GroupEntryContext
	{
		public CurveProjectorBase item;

		public Autodesk.Revit.DB.XYZ point;
	}
}
