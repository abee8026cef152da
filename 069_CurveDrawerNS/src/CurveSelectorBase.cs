/*
 * A CurveCommandBase whose only member is a cache with a shared instance and two curve-filter
 * delegate slots.
 */
using System;

internal sealed class CurveSelectorBase : CurveCommandBase
{
	[Serializable]
	private sealed class SelectorFilterCache
	{
		public static readonly SelectorFilterCache Instance = new SelectorFilterCache();

		public static Func<Autodesk.Revit.DB.Curve, bool> FirstCurveFilter;

		public static Func<Autodesk.Revit.DB.Curve, bool> SecondCurveFilter;
	}
}
