/*
 * Mirrors geometry across the vertical plane X = Y by swapping X and Y and keeping Z.
 * SwapAxesCurve rebuilds each curve from mirrored points according to its kind.
 */
using Autodesk.Revit.DB;

using System.Collections.Generic;

internal static class CurveAxisSwapper
{
	public static Curve SwapAxesCurve(Curve line)
	{
		XYZ p1 = SwapAxesPoint(line.GetEndPoint(0));
		XYZ p2 = SwapAxesPoint(line.GetEndPoint(1));

		var isSpline = line.GetType() == typeof(HermiteSpline);
		if (isSpline)
		{
			HermiteSpline spline = (HermiteSpline)line;
			List<XYZ> points = (List<XYZ>)spline.ControlPoints;
			for (int i = 0; i < points.Count; i++)
			{
				points[i] = SwapAxesPoint(points[i]);
			}
			// Control points are mirrored in place in the list taken from the spline, then a new
			// non-periodic spline is built through them.
			return HermiteSpline.Create(points, false);
		}
		else
		{
			bool isCyclic = line.IsCyclic;
			if (isCyclic)
			{
				XYZ middle = SwapAxesPoint(line.ToiCurve().MidPoint());
				Arc arc = Arc.Create(p1, p2, middle);
				return arc;
			}
			else
			{
				Line p= Line.CreateBound(p1, p2);
				return p;
			}

		}

	}

	public static XYZ SwapAxesPoint(XYZ p)
	{
		XYZ pMirror = new XYZ(p.Y, p.X, p.Z);
		return pMirror;
	}
}
