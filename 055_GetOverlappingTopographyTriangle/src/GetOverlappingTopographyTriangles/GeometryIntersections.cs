/*
 * Intersects the line p0 + t·p1 with the plane of normal n through p0prime.
 */
using System;

using Autodesk.Revit.DB;

namespace GetOverlappingTopographyTriangles
{
	internal static class GeometryIntersections
	{
		public static XYZ IntersectLineWithPlane(XYZ p0, XYZ p1, XYZ n, XYZ p0prime)
		{
			XYZ xyz = null;
			try
			{
				double num = n.DotProduct(p1);
				// The line is parallel to the plane, so null is returned.
				if (Math.Abs(num) < 1e-9)
				{
					return null;
				}
				// e.g. p0 (0,0,0), p1 (0,0,1), n (0,0,1) and p0prime (0,0,5) give t = 5 and the
				// point (0,0,5).
				double num2 = (n.DotProduct(p0prime) - n.DotProduct(p0)) / num;
				xyz = p0 + p1 * num2;
			}
			catch
			{
			}
			return xyz;
		}
	}

}
