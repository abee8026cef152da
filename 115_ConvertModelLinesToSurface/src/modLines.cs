using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace ConvertModelLinesToSurface
{
	/// <summary>
	/// The points that the model lines hand to the topography surface.
	/// </summary>
	internal static class modLines
	{
		/// <summary>
		/// Divides the straight line into count equal parts and returns the points between them;
		/// the caller adds the two ends itself.
		/// </summary>
		public static List<XYZ> grDots(ModelLine line, int count)
		{
			List<XYZ> dots = new List<XYZ>();
			for (int i = 1; i < count; i++)
			{
				dots.Add(line.GeometryCurve.Evaluate((double)i / count, true));
			}
			return dots;
		}

		/// <summary>
		/// Drops every point that repeats an earlier one, keeping the order; the surface refuses a
		/// point given twice.
		/// </summary>
		public static List<XYZ> delDots(List<XYZ> dots)
		{
			List<XYZ> result = new List<XYZ>();
			foreach (XYZ dot in dots)
			{
				if (!result.Exists(x => x.IsAlmostEqualTo(dot)))
				{
					result.Add(dot);
				}
			}
			return result;
		}
	}
}
