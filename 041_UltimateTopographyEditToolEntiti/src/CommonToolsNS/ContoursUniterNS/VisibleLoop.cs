/*
 * Holds a loop of curves, cuts it at two points and returns the runs of curves on either side of
 * the cuts. The constructor tessellates every curve once, breaking straight lines into pieces no
 * longer than Step, and stores the points per curve and as one flat list. Split and
 * SplitAndTakeCurvesBetween look up the curve under each point, cut it with the resolved
 * ICurveSplitter and put the pieces back into Curves in place. TakeCurvesBetween then walks Curves
 * forward, wrapping at the end, in both directions. The stored points are not recomputed after a
 * split.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS.CurveSplitterNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS
{
	internal class VisibleLoop
	{
		/// <summary>
		/// Tessellated points of each curve, without each curve's last point; built once in the
		/// constructor.
		/// </summary>
		private readonly Dictionary<Curve, HashSet<XYZ>> _curveToPointsDict;
		private readonly List<XYZ>                       _points;
		/// <summary>
		/// Longest spacing allowed between tessellated points on a straight line.
		/// </summary>
		private const    double                          Step = 1;

		public IList<Curve> Curves { get; }

		public VisibleLoop(IList<Curve> curves)
		{
			Curves          = curves;
			_curveToPointsDict = GetCurveToPointsDict();
			_points         = _curveToPointsDict.SelectMany(s => s.Value).ToList();
		}

		private Dictionary<Curve, HashSet<XYZ>> GetCurveToPointsDict()
		{
			// Each curve's last point is dropped, so a point where one curve ends and the next
			// begins is kept once; ToDictionary throws if the same curve appears twice.
			return Curves
				   .Select(s => (Curve: s, Points: TessellateCurve(s)))
				   .ToDictionary(x => x.Curve, x => x.Points.Take(x.Points.Count - 1).ToHashSet());
		}


		/// <summary>
		/// 	Creates a dictionary with the point as the key and points index of the line as the value.
		/// </summary>
		private Dictionary<XYZ, int> InitDict()
		{
			return Curves
				   .Select(TessellateCurve)
				   .SelectMany(s => s.Take(s.Count - 1))
				   .Select((s, index) => (Key: s, Index: index))
				   .ToDictionary(s => s.Key, s => s.Index);
		}

		private IList<XYZ> TessellateCurve(Curve curve)
		{
			if (curve is Line line)
				return TessellateLine(line);

			return curve.Tessellate();
		}


		private IList<XYZ> TessellateLine(Line line)
		{
			if (line.Length < Step)
				return line.Tessellate();

			// Example: a line of length 3.5 gives count 4 and offset 0.875, so points at 0, 0.875,
			// 1.75, 2.625 and then the end point at 3.5.
			var count = (int)(line.Length / Step) + 1;
			var offset = line.Length / count;
			var vector = (line.GetEndPoint(1) - line.GetEndPoint(0)).Normalize();
			var pointsCount = 0;

			var result = new List<XYZ>();

			while (pointsCount < count)
			{
				var point = line.GetEndPoint(0) + pointsCount * vector * offset;
				result.Add(point);
				pointsCount += 1;
			}

			// The end point is added exactly rather than computed, so the last point has no
			// rounding drift.
			result.Add(line.GetEndPoint(1));

			return result;
		}

		public IList<VisiblePoint> GetVisiblePoints()
		{
			var result = new List<VisiblePoint>();

			return result;
		}


		private void SplitCurve(Curve firstCurve, XYZ firstPoint)
		{
			// Null pieces are dropped. The remaining pieces replace the original curve at its
			// index, which keeps the loop order; a curve not in Curves gives index -1 and RemoveAt
			// throws.
			var splittedFirstCurves      = IoCContainer.ResolveMain<ICurveSplitter>().Split(firstCurve, firstPoint);
			var splittedFirstCurvesValid = splittedFirstCurves.Where(x => x != null).ToList();
			var firstIndex               = Curves.IndexOf(firstCurve);
			Curves.RemoveAt(firstIndex);

			for (var i = 0; i < splittedFirstCurvesValid.Count; i++)
				Curves.Insert(firstIndex + i, splittedFirstCurvesValid[i]);
		}


		private void SplitOneCurve(Curve curve, XYZ firstPoint, XYZ secondPoint)
		{
			var splittedCurves      = IoCContainer.ResolveMain<ICurveSplitter>().Split(curve, firstPoint, secondPoint);

			var splittedCurvesValid = splittedCurves.Where(x => x != null).ToList();
			var firstIndex          = Curves.IndexOf(curve);
			Curves.RemoveAt(firstIndex);

			for (var i = 0; i < splittedCurvesValid.Count; i++)
				Curves.Insert(firstIndex + i, splittedCurvesValid[i]);
		}

		private Curve GetCurveByPoint(XYZ point)
		{
			// Picks the curve whose projection lies within 0.01 of the point, nearest first;
			// returns null when none is that close.
			return Curves.Where(x => x.Project(point).XYZPoint.DistanceTo(point) < 0.01)
						 .OrderBy(x => x.Project(point).XYZPoint.DistanceTo(point)).FirstOrDefault();
		}


		/// <summary>
		/// 	Takes curves between points
		/// </summary>
		public (IList<Curve> direct, IList<Curve> reverse) SplitAndTakeCurvesBetween(XYZ firstPoint,
			XYZ secondPoint)
		{
			var firstCurve  = GetCurveByPoint(firstPoint);
			var secondCurve = GetCurveByPoint(secondPoint);

			// Both cut points on one curve are cut in a single call. Both curves are looked up
			// before any split changes Curves.
			if (firstCurve == secondCurve)
				SplitOneCurve(firstCurve, firstPoint, secondPoint);
			else
			{
				SplitCurve(firstCurve, firstPoint);
				SplitCurve(secondCurve, secondPoint);
			}

			return TakeCurvesBetween(firstPoint, secondPoint);
		}
		public void Split(XYZ firstPoint,
			XYZ secondPoint)
		{
			var firstCurve = GetCurveByPoint(firstPoint);
			var secondCurve = GetCurveByPoint(secondPoint);


			if (firstCurve == secondCurve)
				SplitOneCurve(firstCurve, firstPoint, secondPoint);
			else {
				SplitCurve(firstCurve, firstPoint);
				SplitCurve(secondCurve, secondPoint);
			}

		}

		public (IList<Curve> direct, IList<Curve> reverse) TakeCurvesBetween(XYZ firstPoint,
			XYZ secondPoint)
		{
			var directCurves  = CollectCurvesInside(firstPoint, secondPoint);
			var reverseCurves = CollectCurvesInside(secondPoint, firstPoint);

			return (directCurves, reverseCurves);
		}

		private IList<Curve> CollectCurvesInside(XYZ firstPoint,
			XYZ secondPoint)
		{
			// Finds the curve starting at firstPoint and the curve ending at secondPoint, then
			// collects indexes forward with wraparound. Example: five curves, first 3, last 1
			// gives 3, 4, 0, 1. Swapping the points yields the other side of the loop.
			var firstCurve    = Curves.Where(x => x.GetEndPoint(0).DistanceTo(firstPoint) < 0.01)
									  .OrderBy(x => x.GetEndPoint(0).DistanceTo(firstPoint)).FirstOrDefault();
			var lastCurve = Curves.Where(x => x.GetEndPoint(1).DistanceTo(secondPoint) < 0.01)
									  .OrderBy(x => x.GetEndPoint(1).DistanceTo(secondPoint)).FirstOrDefault();
			var firstIndex = Curves.IndexOf(firstCurve);
			var lastIndex  = Curves.IndexOf(lastCurve);

			var indexes = new List<int>
						  {
							  firstIndex
						  };

			var lastCollectedIndex = indexes.Last();
			while (lastCollectedIndex != lastIndex)
			{
				var index = lastCollectedIndex == Curves.Count - 1 ? 0 : lastCollectedIndex + 1;
				indexes.Add(index);
				lastCollectedIndex = index;
			}

			return indexes.Select(s => Curves[s]).ToList();
		}
	}
}
