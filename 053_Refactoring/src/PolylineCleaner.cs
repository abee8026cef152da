/*
 * Removes, in place, each point closer than Revit's short curve tolerance to its predecessor;
 * walking backward keeps indices valid.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

internal static class PolylineCleaner
{
	internal static void RemoveShortSegments(Document doc, List<XYZ> xYZs)
	{
		for (int i = xYZs.Count - 1; i > 0; i--)
		{
			var s = xYZs[i].DistanceTo(xYZs[i-1]);
			bool b = s < doc.Application.ShortCurveTolerance;
			if (b)
			{
				xYZs.RemoveAt(i);
			}
		}
	}
}
