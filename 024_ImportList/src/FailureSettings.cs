/*
 * Groups Revit failure definition ids into three static lists: two warnings (a point outside a
 * surface, an inaccurate sketch line), three sketch errors about missing loops, and an extra list
 * that starts empty.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

internal static class FailureSettings
{
	private static List<FailureDefinitionId> warningIds = new List<FailureDefinitionId>
	{
		BuiltInFailures.SiteFailures.PointNotInSurface,
		BuiltInFailures.InaccurateFailures.InaccurateSketchLine
	};

	private static List<FailureDefinitionId> sketchErrorIds = new List<FailureDefinitionId>
	{
		BuiltInFailures.SketchFailures.NoLoops,
		BuiltInFailures.SketchFailures.NoLoopsError,
		BuiltInFailures.SketchFailures.NoLoopsPath3d
	};

	private static List<FailureDefinitionId> extraFailureIds = new List<FailureDefinitionId>();
}
