using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.Revit.DB;

namespace CutFillCalculation
{
	/// <summary>
	/// Point list helpers. Distances are in Revit internal units (feet), so millimetre thresholds
	/// appear as feet values.
	/// </summary>
	internal static class PointUtilities
	{
		/// <summary>
		/// Filters out points that lie within 1 mm of an earlier point.
		/// Returns the kept points, or the removed ones when returnRemoved is true.
		/// </summary>
		/// <param name="points">Points to filter</param>
		/// <param name="returnRemoved">Return the removed points instead of the kept ones</param>
		/// <returns>The kept or removed points</returns>
		public static List<XYZ> FilterNearbyPoints(List<XYZ> points, bool returnRemoved)
		{
			List<XYZ> lstPoint = points;
			// Shallow copy so the caller's list is not changed by later removals.
			lstPoint = lstPoint.Select(p => p).ToList();

			//Get list of duplicate point
			List<(int, XYZ, XYZ)> lstXYZTuple = new List<(int, XYZ, XYZ)>();
			List<(int, XYZ, XYZ)> lstDulicateXYZTuple = new List<(int, XYZ, XYZ)>();
			for (int i = 0; i < lstPoint.Count; i++)
			{
				// Item1 keeps the original index, so tuples for equal points at different
				// positions stay distinct for Remove and Except.
				lstXYZTuple.Add((i, lstPoint[i], lstPoint[i]));
				lstDulicateXYZTuple.Add((i, lstPoint[i], lstPoint[i]));
			}

			// 1 mm expressed in feet (1 / 304.8).
			double cua_dai = 0.0032808398950131233;

			for (int i = 0; i < lstXYZTuple.Count; i++)
			{
				//Lọc cửa trùng tọa độ
				var list = lstXYZTuple.AsParallel().Where(p => p.Item2.DistanceTo(lstXYZTuple[i].Item2) < cua_dai).ToList();
				if (list.Count <= 1)
				{
					continue;
				}
				else if (list.Count > 1)
				{
					// Removes only later or earlier neighbours, never the point at i, so the first
					// surviving point of each cluster is kept.
					list = list.Where(p => p.Item1 != lstXYZTuple[i].Item1).ToList();
					foreach (var item in list)
					{
						lstXYZTuple.Remove(item);
					}
					continue;
				}
			}

			//Return list of non-duplicate XYZ point
			List<XYZ> lst = new List<XYZ>();
			if (returnRemoved == false)
			{ lst = lstXYZTuple.Select(p => p.Item2).ToList(); }
			else
			{
				// Except compares whole tuples including the index, so only the entries removed
				// above are returned.
				lst = lstDulicateXYZTuple.Except(lstXYZTuple).Select(p => p.Item3).ToList();
			}
			return lst;
		}

		public static List<XYZ> FilterNearbyPoints(List<XYZ> _points, double pointDistance)
		{
			if (!CollectionChecks.HasItems(_points))
			{
				return new List<XYZ>();
			}
			_points = _points.Where(p => p != null).ToList();

			// The index advances only when nothing was removed; after removals the same point is
			// checked again against the shortened list.
			for (int i = 0; i < _points.Count;)
			{
				var list = _points.Where((p) =>
				{
					try
					{
						return p.DistanceTo(_points[i]) < pointDistance;
					} catch(Exception e)
					{
						return false;
					}
				}).ToList();
				if (list.Count > 1)
				{
					// Except drops every point equal to the current one, including itself, so
					// exact duplicates are all removed here.
					list = list.Except(new List<XYZ> { _points[i] }).ToList();
					if (!CollectionChecks.HasItems(list))
					{
						// Every match equalled the current point, so there is nothing to remove
						// and the loop must move on to avoid repeating forever.
						i++;
					}

					for (int j = 0; j < list.Count; j++)
					{
						_points.Remove(list[j]);
					}
				}
				else
				{
					i++;
				}
			}
			return _points;
		}

		/// <summary>
		/// Remove points have same location
		/// </summary>
		public static List<XYZ> DeduplicatePoints(IList<XYZ> points)
		{
			if (points.Count() <= 0)
			{
				return new List<XYZ>();
			}
			// Null entries are dropped after the count check, so a list of only nulls returns an
			// empty list.
			points = points.Where((p) => p != null).ToList();

			//group XYZ points by format string
			var lstGroup = points.AsParallel().Select(q => string.Format(CultureInfo.InvariantCulture, "{0}#{1}#{2}", q.X, q.Y, q.Z)).ToList().Distinct().Select(p => p.Split(new[] { "#" }, StringSplitOptions.RemoveEmptyEntries).ToList()).ToList();

			List<XYZ> newPoints = new List<XYZ>();

			foreach (List<string> item in lstGroup)
			{
				double X = double.Parse(item[0], CultureInfo.InvariantCulture);
				double Y = double.Parse(item[1], CultureInfo.InvariantCulture);
				double Z = double.Parse(item[2], CultureInfo.InvariantCulture);
				XYZ xyz = new XYZ(X, Y, Z);
				newPoints.Add(xyz);
			}

			return newPoints;
		}

		// COMMENT: Try to find duplicate points
		public static List<XYZ> FilterPoints(List<XYZ> points, double _pointDistance)
		{
			// Exact duplicates are removed first so the distance pass compares fewer points.
			points = DeduplicatePoints(points);
			points = FilterNearbyPoints(points, _pointDistance);
			return points;
		}
	}
}
