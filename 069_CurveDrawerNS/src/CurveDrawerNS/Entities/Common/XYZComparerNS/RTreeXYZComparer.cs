using RTree;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using CurveDrawerNS.Utils;


namespace CurveDrawerNS.Entities.Common.XYZComparerNS
{
	/// <summary>
	/// Efficient comparer for the XYZ type that indexes in a RTree allowing for 
	/// efficient Nearest()
	/// </summary>
	public class RTreeXYZComparer : IRTreeXYZComparer
	{

		private RTree<XYZ> xyzTree;
		private bool isFlat;
		/// <summary>
		/// Create from an IEnumerable of points.
		/// If tolerance is given, all points that are within tolerance will be merged into one (use at final stage).
		/// </summary>
		public IList<XYZ> InitialiseAndDistinct(IList<XYZ> points, double tolerance , bool isFlat )
		{
			// Stored so that Nearest and GetRectangle use the same flat or 3D mode as this call.
			this.isFlat = isFlat;

			var distinctPoints = new List<XYZ>();
			xyzTree = new RTree<XYZ>();
			for (int i = 0; i < points.Count; i++)
			{
				var point = points[i];
				var rect = GetRectangle(point, tolerance);
				// A point joins the tree only if no kept point lies within tolerance, so the first
				// point of each cluster wins and input order decides the survivors.
				if (!xyzTree.Intersects(rect).Any(p => ArePointsClose(p, point, isFlat, tolerance)))
				{
					xyzTree.Add(rect, point);
					distinctPoints.Add(point);
				}
			}
			return distinctPoints;
		}

		private bool ArePointsClose(XYZ p1, XYZ p2, bool isFlat, double tolerance)
		{
             // In flat mode elevation is ignored, so two points stacked vertically count as one.
             if(isFlat)
			{
				p1 = GeomUtils.SetElevation(p1, 0);
				p2 = GeomUtils.SetElevation(p2, 0);
			}
            // Strict comparison: points exactly tolerance apart stay distinct.
            return p1.DistanceTo(p2) < tolerance;

		}

		/// <summary>
		/// Returns the nearest XYZ within tolerance of point provided.
		/// </summary>
		public XYZ Nearest(XYZ point, double tolerance)
		{
			// The rectangle only narrows the candidates; the exact distance check below decides.
			var rect = GetRectangle(point, tolerance);
			var nearbyPoints = xyzTree.Intersects(rect);
			if (!nearbyPoints.Any()) return null;
			// Returns null when candidates exist in the box but none lies within tolerance, for
			// example one near a box corner.
			return nearbyPoints.Where(p => ArePointsClose(p , point, isFlat , tolerance)).OrderBy(p => p.DistanceTo(point)).FirstOrDefault();
		}

		/// <summary>
		/// Convert a xyz into a 3D bounding box
		/// </summary>
		private Rectangle GetRectangle(XYZ xyz, double tolerance)
		{
			// With isFlat every rectangle spans Z 0 to 1, so only X and Y filter candidates.
			return new Rectangle(
				(float)(xyz.X - tolerance), 
				(float)(xyz.Y - tolerance), 
				(float)(xyz.X + tolerance), 
				(float)(xyz.Y + tolerance), 
				isFlat ? 0f : (float)(xyz.Z - tolerance),
                isFlat ? 1f : (float)(xyz.Z + tolerance)
                );
		}
	}
}
