/*
 * Static curve helpers for creating curb ramps. They pick the boundary curve that crosses a given
 * curve, and rebuild curve loops or curve chains as Hermite splines from tessellated points, with
 * straight lines sampled more densely. They measure how far edge curves bulge from the line
 * between the two flare points, split lines, arcs and other curves at a point, and group a closed
 * chain of highlighted curves into runs that continue smoothly. They also trim a ramp boundary
 * between two vertical cutting faces and test whether the plan outlines of two adaptive family
 * instances cross. The class holds no state; the public MakeSplit routes each curve kind to its
 * own private overload, and TesselteCurve feeds the point-list overloads.
 */
using Autodesk.Revit.DB.Architecture;
using CurbRampCreator.Common;
using CurbRampCreator.Entities;
using CurbRampCreator.Main.Selection.Highlight;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurbRampCreator.Params;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CurbRampCreator.Main
{
	public static partial class CurvesBL
	{
		/// <summary>
		/// Returns the first curve in boundaryLoops, in list order, that GeomUtils.CurvesIntersect
		/// reports as crossing currentCurve. It returns null when none does or the list is empty.
		/// </summary>
		public static Curve GetBoundaryForCurrentPoint(Document doc, Curve currentCurve,
			List<Curve> boundaryLoops)
		{
			Curve curveToReturn = null;
			foreach (Curve curve in boundaryLoops)
			{
				bool res = false;
				res = GeomUtils.CurvesIntersect(curve, currentCurve);
				
				bool TestCurve = (res);
				if (TestCurve)
				{
					curveToReturn = curve;
					break;
				}
			}

			return curveToReturn;
		}


		/// <summary>
		/// Builds one non-periodic HermiteSpline per loop, so the result has as many curves as
		/// profile has loops. Each spline passes through the points of the loop's curves, taken in
		/// loop order.
		/// </summary>
		public static List<Curve> GetAllBoundaryCurvesFromProfile(List<CurveLoop> profile)
		{
			var resList = new List<Curve>();

			foreach (CurveLoop loop in profile)
			{
				var ptsForHermit = new List<XYZ>();
				for (int i = 0; i < loop.Count(); i++)
				{
					// current curve as collection of points
					List<XYZ> currPt = loop.ElementAt(i).Tessellate().ToList();

					// if curve is Line - make it as set of points and use it to replace curve
					// with set of small in-plane lines
					var currLine = loop.ElementAt(i) as Line;
					// Tessellate gives only the two end points of a Line. The line is therefore
					// resampled into 29 points, clustered at normalized parameters 0.001–0.006,
					// 0.051–0.056, 0.501–0.503, 0.951–0.956 and 0.994–0.999, plus both ends. This
					// holds the spline close to the straight segment.
					if (currLine != null)
					{
						var newPts = new List<XYZ>();

						newPts.Add(currPt[0]);

						for (var j = 1; j <= 6; j++)
						{
							var t = 0 + (0.001 * j);
							var line = currLine.Evaluate(t, true);
							newPts.Add(line);
						}

						for (var j = 1; j <= 6; j++)
						{
							var t = 0.05 + (0.001 * j);
							var line = currLine.Evaluate(t, true);
							newPts.Add(line);
						}

						for (var j = 1; j <= 3; j++)
						{
							var t = 0.5 + (0.001 * j);
							var line = currLine.Evaluate(t, true);
							newPts.Add(line);
						}

						for (var j = 1; j <= 6; j++)
						{
							var t = 0.95 + (0.001 * j);
							var line = currLine.Evaluate(t, true);
							newPts.Add(line);
						}

						for (var j = 6; j >= 1; j--)
						{
							var t = 1 - (0.001 * j);
							var line = currLine.Evaluate(t, true);
							newPts.Add(line);
						}

						newPts.Add(currPt[currPt.Count - 1]);

						currPt = newPts;
					}

					// if current curve is not last curve in curve loop - Tassalate trims last point with next point together
					// so we need to remove this last point
					if (i != loop.Count() - 1)
						currPt.RemoveAt(currPt.Count - 1);

					ptsForHermit.AddRange(currPt);
				}

				// after we make collection of points - we should create curve
				var cv = HermiteSpline.Create(ptsForHermit, false);
				resList.Add(cv);
			}

			return resList;
		}



		/// <summary>
		/// Return a list of spline curve instead of a list of other kind of curve
		/// </summary>
		public static Curve CombineAllCurvesToSpline(List<Curve> curves)
		{
			// Uses the same resampling and joining rules as GetAllBoundaryCurvesFromProfile, on
			// one flat list. The curves are expected to run end-to-start in list order, and a
			// single spline through all their points is returned.
			Curve spline = null;
			var allPoints = new List<XYZ>();

			for (var i = 0; i < curves.Count; i++)
			{
				List<XYZ> currPt = curves[i].Tessellate().ToList();

				// if curve is Line - make it as set of points and use it to replace curve
				// with set of small in-plane lines
				var currLine = curves[i] as Line;
				if (currLine != null)
				{
					var newPts = new List<XYZ>();

					newPts.Add(currPt[0]);

					for (var j = 1; j <= 6; j++)
					{
						var t = 0 + (0.001 * j);
						var line = currLine.Evaluate(t, true);
						newPts.Add(line);
					}

					for (var j = 1; j <= 6; j++)
					{
						var t = 0.05 + (0.001 * j);
						var line = currLine.Evaluate(t, true);
						newPts.Add(line);
					}

					for (var j = 1; j <= 3; j++)
					{
						var t = 0.5 + (0.001 * j);
						var line = currLine.Evaluate(t, true);
						newPts.Add(line);
					}

					for (var j = 1; j <= 6; j++)
					{
						var t = 0.95 + (0.001 * j);
						var line = currLine.Evaluate(t, true);
						newPts.Add(line);
					}

					for (var j = 6; j >= 1; j--)
					{
						var t = 1 - (0.001 * j);
						var line = currLine.Evaluate(t, true);
						newPts.Add(line);
					}

					newPts.Add(currPt[currPt.Count - 1]);

					currPt = newPts;
				}


				// if current curve is not last curve in curve loop - Tassalate trims last point
				if (i != curves.Count - 1)
					currPt.RemoveAt(currPt.Count - 1);

				allPoints.AddRange(currPt);
			}

			// after we make collection of points - we should create curve
			var cv = HermiteSpline.Create(allPoints, false);
			spline = cv;
			return spline;
		}

		/// <summary>
		/// Returns the largest distance from any tessellated point of edgeCurves, flattened to the
		/// left flare's Z, to the bounded line between the left and right flare points. For
		/// example, flares at (0,0) and (10,0) with an edge bulging to y=3 give 3. The result is 15
		/// when that flare line is shorter than the short-curve tolerance.
		/// </summary>
		public static double GetMaxWidthOfCurves(UIApplication uiapp, RampPoints rampPoints,
			List<Curve> edgeCurves)
		{
			
			double maxWidth = 15;
			double curvesZ = rampPoints.LeftSide.SideFlareOnEdge.Z;

			var start = rampPoints.LeftSide.SideFlareOnEdge;
			// The right flare point takes the left flare's Z, so the reference line is level with
			// the flattened curves.
			var end = new XYZ(rampPoints.RightSide.SideFlareOnEdge.X, rampPoints.RightSide.SideFlareOnEdge.Y, start.Z);
			var isLinesTooSmall =
				EnvRampSolid.CheckIfAnyLineLesserThanShortCurveTolerance(uiapp.Application.ShortCurveTolerance,
					(start, end));
			if (!isLinesTooSmall)
			{
				var tempCurves = new List<Curve>();
				foreach (Curve curve in edgeCurves)
				{
					Curve tempCurve = null;
					Line myLine = curve as Line;
					// Lines are flattened by rebuilding them from their end points at curvesZ.
					// Other curves are rebuilt as splines through their tessellated points at that
					// height.
					if (myLine != null)
					{
						var currentPoint = myLine.GetEndPoint(0);
						var currentPoint2 = myLine.GetEndPoint(1);
						tempCurve = Line.CreateBound(new XYZ(currentPoint.X, currentPoint.Y, curvesZ),
							new XYZ(currentPoint2.X, currentPoint2.Y, curvesZ));
					}
					else
					{
						var pts = curve.Tessellate().ToList();
						var ptsFixedZ = pts.Select(x => new XYZ(x.X, x.Y, curvesZ)).ToList();
						tempCurve = HermiteSpline.Create(ptsFixedZ, false);
					}

					tempCurves.Add(tempCurve);
				}

				var normalCurve = Line.CreateBound(start, end);

				// Project on a bound line clamps to the segment, so points beyond the flare line's
				// ends are measured to the nearest end point.
				var pointss = tempCurves.SelectMany(curve => curve.Tessellate()).ToList();

				var dists = pointss.Select(point =>
				{
					return point.DistanceTo(normalCurve.Project(point).XYZPoint);
				}).ToList();

				// Max throws on an empty sequence, so edgeCurves must hold at least one curve.
				var maxDist = dists.Max();
				maxWidth = maxDist;
			}

			return maxWidth;
		}

		/// <summary>
		/// Returns one side of curve cut at splitPoint: part 0 runs from the start to the cut, part
		/// 1 from the cut to the end. Lines and arcs are cut exactly. Other curves are tessellated,
		/// the nearest segment is found, the point list is split there and a spline is rebuilt. The
		/// curve comes back unchanged when no segment could be built. The result can be null, and
		/// only 0 and 1 are meaningful for part.
		/// </summary>
		public static Curve MakeSplit(Curve curve, XYZ splitPoint, int part)
		{
			Curve result;

			var line = curve as Line;
			if (line != null)
				result = MakeSplit(line, splitPoint, part);
			else
			{
				var arc = curve as Arc;
				if (arc != null)
					result = MakeSplit(arc, splitPoint, part);
				else
				{
					var pts = TesselteCurve(curve);

					var indexOfPoint = MakeSplit(pts, splitPoint);

					if (indexOfPoint == Int32.MinValue)
						result = curve;
					else
					{
						var curvesSegments = MakeSplit(pts, indexOfPoint, splitPoint);
						result = MakeSplit(curvesSegments[part]);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Projects the point onto the arc. It then builds a three-point arc from the kept end to
		/// the projection, through the point at the middle normalized parameter. For example, a
		/// projection at 0.4 uses 0.2 for part 0 and 0.7 for part 1. When Arc.Create throws, for
		/// instance because the projection sits on the kept end, the result is null.
		/// </summary>
		private static Curve MakeSplit(Arc arc, XYZ point, int part)
		{
			Curve result;

			var projection = arc.Project(point).XYZPoint;
			var ifaceParam = arc.Project(point).Parameter;
			var ifaceParamNormalized = arc.ComputeNormalizedParameter(ifaceParam);

			if (part == 0)
			{
				var endParam = arc.GetEndParameter(0);
				var endParamNormalized = arc.ComputeNormalizedParameter(endParam);

				var middleParamNormalized = (endParamNormalized + ifaceParamNormalized) * .5;
				
				var middlePoint = arc.Evaluate(middleParamNormalized, true);

				try
				{
					result = Arc.Create(arc.GetEndPoint(0), projection, middlePoint);
				}
				catch
				{
					result = null;
				}
			}
			else
			{
				if (part == 1)
				{
					var endParam = arc.GetEndParameter(1);
					var endParamNormalized = arc.ComputeNormalizedParameter(endParam);

					var middleParamNormalized = (endParamNormalized + ifaceParamNormalized) * .5;
					var middlePoint = arc.Evaluate(middleParamNormalized, true);

					try
					{
						result = Arc.Create(projection, arc.GetEndPoint(1), middlePoint);
					}
					catch
					{
						result = null;
					}
				}
				else
					result = null;
			}

			return result;
		}

		private static Curve MakeSplit(Line line, XYZ point, int part)
		{
			Curve result;

			// A split within 0.001 of an end would leave a zero-length piece. That piece becomes
			// null and the other part is the whole line.
			var isNearStart = point.DistanceTo(line.GetEndPoint(0)) < 0.001;
			var isNearEnd = point.DistanceTo(line.GetEndPoint(1)) < 0.001;

			if (isNearStart && part == 0)
				result = null;
			else if (isNearStart && part == 1)
				result = line;
			else if (isNearEnd && part == 0)
				result = line;
			else if (isNearEnd && part == 1)
				result = null;
			else
			{
				// A point that is neither near an end nor on the line gives null instead of a line
				// toward an off-curve point.
				var isPointOnCurve = IsPointOnCurve(line, point);
				if (!isPointOnCurve)
					result = null;
				else
				{
					if (part == 0)
						result = Line.CreateBound(line.GetEndPoint(0), point);
					else
						result = Line.CreateBound(point, line.GetEndPoint(1));
				}
			}

			return result;
		}

		/// <summary>
		/// A point counts as on the curve if it lies within 0.03 of its projection and either sits
		/// within 0.00001 of an end or has a projected raw parameter more than 0.01 inside both end
		/// parameters. Points just inside an end, but not at it, return false.
		/// </summary>
		private static bool IsPointOnCurve(Curve curve, XYZ point)
		{
			bool result;

			var projectionError = curve.Project(point).XYZPoint.DistanceTo(point);
			if (projectionError > 0.03)
				result = false;
			else
			{
				var t1 = curve.GetEndParameter(0);
				var t2 = curve.GetEndParameter(1);

				var param = curve.Project(point).Parameter;

				if (point.DistanceTo(curve.GetEndPoint(0)) < 0.00001)
					result = true;
				else if (point.DistanceTo(curve.GetEndPoint(1)) < 0.00001)
					result = true;
				else if (param - t1 > 0.01 && t2 - param > 0.01)
					result = true;
				else
					result = false;
			}

			return result;
		}

		/// <summary>
		/// Splits the point list at the segment from points[i] to points[i+1]. For five points and
		/// i=2, the result is [p0,p1,p2,split] and [split,p3,p4]. The GetRange count simplifies to
		/// Count-i-1, and both halves are filtered with RTreeXYZComparer.Distinct.
		/// </summary>
		private static List<List<XYZ>> MakeSplit(List<XYZ> points, int sourceCurveIndex, XYZ point)
		{
			var result = new List<List<XYZ>>();

			var segment0 = points.GetRange(0, sourceCurveIndex + 1);
			segment0.Add(point);
			segment0 = RTreeXYZComparer.Distinct(segment0).ToList();

			result.Add(segment0);

			var segment1 = new List<XYZ> { point };

			segment1.AddRange(points.GetRange(sourceCurveIndex + 1, points.Count - 1 - (sourceCurveIndex + 1) + 1));
			segment1 = RTreeXYZComparer.Distinct(segment1).ToList();

			result.Add(segment1);

			return result;
		}

		/// <summary>
		/// Returns the index of the segment between consecutive points that is nearest to
		/// splitPoint. On equal distances the later segment wins, because only a strictly greater
		/// distance is skipped. Int32.MinValue comes back when no segment could be built, such as
		/// with fewer than two points.
		/// </summary>
		private static int MakeSplit(List<XYZ> points, XYZ splitPoint)
		{
			var sourceCurveIndex = Int32.MinValue;
			var minDistance = Double.MaxValue;

			for (var i = 0; i < points.Count - 1; i++)
			{
				try
				{
					// Consecutive points too close for Line.CreateBound make it throw; the catch
					// skips that pair.
					var currentCurve = Line.CreateBound(points[i], points[i + 1]);
					var projection = currentCurve.Project(splitPoint);
					var distance = projection.Distance;

					if (distance > minDistance)
						continue;

					minDistance = distance;
					sourceCurveIndex = i;
				}
				catch
				{
				}
			}

			return sourceCurveIndex;
		}

		/// <summary>
		/// Rebuilds a non-periodic spline from the point list, or returns null when
		/// HermiteSpline.Create throws.
		/// </summary>
		private static Curve MakeSplit(List<XYZ> points)
		{
			try
			{
				return HermiteSpline.Create(points, false);
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Curves that IsLine rejects, and straight ones shorter than minLength, use plain
		/// Tessellate. Straight ones are sampled every minLength from the start along the chord
		/// direction, and the exact end point is appended. For example, length 0.01 with the
		/// default 0.0032 gives count 3, so points at 0, 0.0032 and 0.0064, then the end at 0.01.
		/// </summary>
		public static List<XYZ> TesselteCurve(Curve curve, double minLength = 0.0032)
		{
			List<XYZ> result;

			var isLine = IsLine(curve);

			if (!isLine)
				result = curve.Tessellate().ToList();
			else
			{
				var line = curve;

				if (line.Length < minLength)
					result = curve.Tessellate().ToList();
				else
				{
					var count = (Int32)(line.Length / minLength);
					var points = new List<XYZ>();
					var startPoint = line.GetEndPoint(0);
					var direction = (line.GetEndPoint(1) - line.GetEndPoint(0)).Normalize();
					for (var i = 0; i < count; i++)
						points.Add(startPoint + (direction * i * minLength));

					points.Add(curve.GetEndPoint(1));
					result = points;
				}
			}

			return result;
		}

		/// <summary>
		/// Treats a Line as straight and any Arc or closed curve (ends within 0.00001) as not
		/// straight. Any other curve is straight only when every tessellated point lies within
		/// 0.0001 of the unbound line through its end points, so a straight spline also counts.
		/// </summary>
		private static bool IsLine(Curve curve)
		{
			var res = false;
			if (curve is Line)
				res = true;
			else if (curve is Arc)
				res = false;
			else if (curve.GetEndPoint(0).DistanceTo(curve.GetEndPoint(1)) < 0.00001)
				res = false;
			else
			{
				var startPoint = curve.GetEndPoint(0);
				var endPoint = curve.GetEndPoint(1);
				var r = Line.CreateUnbound(startPoint, endPoint - startPoint);

				var tesselleted = curve.Tessellate().ToList();
				var count = tesselleted.Count(x => r.Project(x).XYZPoint.DistanceTo(x) < 0.0001);

				res = count == tesselleted.Count;
			}

			return res;
		}
		/// <summary>
		/// Walks the list as a closed chain, with the last curve followed by the first, and starts
		/// a new part wherever AreEndsTangentAndTypeSame fails. If the last curve continues into
		/// the first, the trailing run is placed in front of the first part. For example, with
		/// breaks after A and B only, A,B,C,D becomes [C,D,A] and [B]. A chain with no break
		/// becomes one part, and an empty list gives no parts.
		/// </summary>
		public static IList<HighlightedLoopPart> SimplifyCurveList2(IList<HighlightedCurve> iniList)
		{

			List<List<HighlightedCurve>> result = new List<List<HighlightedCurve>>();

			List<HighlightedCurve> newList = new List<HighlightedCurve>(iniList);

			List<HighlightedCurve> temp = new List<HighlightedCurve>();
			for (int i = 0; i < newList.Count; i++)
			{
				int nextInd = i == newList.Count - 1 ? 0 : i + 1;
				HighlightedCurve currentCurve = newList[i];					
				HighlightedCurve nextCurve = newList[nextInd];
				bool isEndsTangentAndTypeTheSame =
					AreEndsTangentAndTypeSame(currentCurve.Curve, nextCurve.Curve);
				temp.Add(currentCurve);
				if (isEndsTangentAndTypeTheSame == false)
				{
					result.Add(new List<HighlightedCurve>(temp));
					temp.Clear();
				}
				else if (i == newList.Count - 1)
				{
					if (result.Any()) 
					{
						temp.AddRange(result.First());
						result.First().Clear();
						result.First().AddRange(new List<HighlightedCurve>(temp));
					}
					else
						result.Add(new List<HighlightedCurve>(temp));
				}
			}

			IList<HighlightedLoopPart> resultConvertedList = result.Select(curvesList => new HighlightedLoopPart(curvesList)).ToList();
			return resultConvertedList;

		}

		/// <summary>
		/// Only the line versus non-line distinction is checked, so an arc followed by a spline can
		/// still match. Matching then needs the plan tangent at the current curve's end to be
		/// within tolerance 0.2 of the next curve's start tangent.
		/// </summary>
		public static bool AreEndsTangentAndTypeSame(Curve currentCurve, Curve nextCurve)
		{
			var isLineFalse = currentCurve is Line && (!(nextCurve is Line));
			if (isLineFalse)
				return false;
			var isVice = !(currentCurve is Line) && (nextCurve is Line);
			if (isVice)
				return false;

			XYZ endOfCurrent = GetFlatTangentAtEnd(currentCurve, 1);
			XYZ startOfNext = GetFlatTangentAtEnd(nextCurve, 0);
			return endOfCurrent.IsAlmostEqualTo(startOfNext, 0.2);
		}
		/// <summary>
		/// ComputeDerivatives at the raw end parameter gives the first derivative in BasisX.
		/// Dropping Z and normalizing yields the unit tangent direction in plan.
		/// </summary>
		public static XYZ GetFlatTangentAtEnd(Curve curve, int end)
		{
			var transform = curve.ComputeDerivatives(curve.GetEndParameter(end), false);
			var vector3 = transform.BasisX;
			var right = new XYZ(vector3.X, vector3.Y, 0).Normalize();
			return right;
		}

		/// <summary>
		/// True when the numbers never go both up and down, that is, when they are non-decreasing
		/// or non-increasing. Equal neighbours are allowed: [1,2,2,5] is true and [3,1,2] is false.
		/// Empty and one-item lists are true.
		/// </summary>
		public static bool IsSequential(List<int> numbers)
		{
			var inc = true;
			var dec = true;

			for (var i = 1; i < numbers.Count; i++)
				if (numbers[i] > numbers[i - 1])
					dec = false;
				else if (numbers[i] < numbers[i - 1])
					inc = false;

			return inc || dec;
		}

		/// <summary>
		/// Reads only the first two entries, so the list needs at least two. They count as
		/// neighbours when they differ by 1. Otherwise the result is false only when the second is
		/// 0, so [3,4] and [3,7] give true and [5,0] gives false.
		/// </summary>
		public static bool IsIndexesAreNeighbours(List<int> list)
		{
			var res = true;

			var currIndex = list[0];
			var otherIndex = list[1];

			bool result;

			if (currIndex - 1 == otherIndex || currIndex + 1 == otherIndex)
				result = res;
			else
			{
				if (otherIndex == 0)
					res = false;

				result = res;
			}

			return result;
		}
		
		/// <Summary>
		/// user designed the temp boundary at the vertical plane, so the sketch boundary might not intersect with the boundary
		/// So we make it.
		/// </Summary>
		/// <param name="doc"></param>
		/// <param name="rampPoints"></param>
		/// <param name="boundaryOfRamp"></param>
		public static Curve TempTrimBoundaryForTheSketchBoundary(Document doc, Element el,
			RampPoints rampPoints, Curve boundaryOfRamp)
		{
			var boundary = boundaryOfRamp;
			var bb = el.get_BoundingBox(null);
			var minZ = bb.Min.Z - 10d;
			var maxZ = bb.Max.Z + 10d;

			XYZ point1Top1Side = new XYZ(rampPoints.LeftSide.RampRunning.X, rampPoints.LeftSide.RampRunning.Y, maxZ);
			XYZ point1Top2Side = new XYZ(rampPoints.LeftSide.SideFlareOnEdge.X, rampPoints.LeftSide.SideFlareOnEdge.Y, maxZ);
			XYZ point1Bottom1Side = new XYZ(rampPoints.LeftSide.RampRunning.X, rampPoints.LeftSide.RampRunning.Y, minZ);
			XYZ point1Bottom2Side = new XYZ(rampPoints.LeftSide.SideFlareOnEdge.X, rampPoints.LeftSide.SideFlareOnEdge.Y, minZ);

			Face face1 = null;

			
			// tempFilter that is used to limit the intersection area and simplify the boundary intersection processing
			var builder1 = new TessellatedShapeBuilder();
			// Vertices go top1, top2, bottom2, bottom1, walking around the rectangle so the quad's
			// edges do not cross.
			var tessFace1 = new TessellatedFace(new List<XYZ>()
			{
				point1Top1Side, point1Top2Side, point1Bottom2Side, point1Bottom1Side
			}, ElementId.InvalidElementId);
			builder1.OpenConnectedFaceSet(false);
			builder1.AddFace(tessFace1);
			builder1.CloseConnectedFaceSet();
			// Abort as fallback means a failed build yields Outcome Nothing, and face1 then stays
			// null.
			builder1.Target = TessellatedShapeBuilderTarget.AnyGeometry;
			builder1.Fallback = TessellatedShapeBuilderFallback.Abort;
			builder1.Build();
			var builderResult1 = builder1.GetBuildResult();
			if (builderResult1.GetNumberOfFaceSets() > 0)
			{
				var outcome = builderResult1.Outcome;
				if (outcome != TessellatedShapeBuilderOutcome.Nothing)
				{
					var solid1 = builderResult1.GetGeometricalObjects().First() as Solid;

					face1 = solid1.Faces[0];
				}
			}
			

			
			XYZ point2Top1Side = new XYZ(rampPoints.RightSide.RampRunning.X, rampPoints.RightSide.RampRunning.Y, maxZ);
			XYZ point2Top2Side = new XYZ(rampPoints.RightSide.SideFlareOnEdge.X, rampPoints.RightSide.SideFlareOnEdge.Y, maxZ);
			XYZ point2Bottom1Side = new XYZ(rampPoints.RightSide.RampRunning.X, rampPoints.RightSide.RampRunning.Y, minZ);
			XYZ point2Bottom2Side = new XYZ(rampPoints.RightSide.SideFlareOnEdge.X, rampPoints.RightSide.SideFlareOnEdge.Y, minZ);

			Face face2 = null;
			var builder2 = new TessellatedShapeBuilder();
			var tessFace2 = new TessellatedFace(new List<XYZ>()
			{
				point2Top1Side, point2Top2Side, point2Bottom2Side, point2Bottom1Side
			}, ElementId.InvalidElementId);
			builder2.OpenConnectedFaceSet(false);
			builder2.AddFace(tessFace2);
			builder2.CloseConnectedFaceSet();
			builder2.Target = TessellatedShapeBuilderTarget.AnyGeometry;
			builder2.Fallback = TessellatedShapeBuilderFallback.Abort;
			builder2.Build();
			var builderResult2 = builder2.GetBuildResult();
			if (builderResult2.GetNumberOfFaceSets() > 0)
			{
				var outcome = builderResult2.Outcome;
				if (outcome != TessellatedShapeBuilderOutcome.Nothing)
				{
					var solid2 = builderResult2.GetGeometricalObjects().First() as Solid;

					face2 = solid2.Faces[0];
				}
			}

			

			Double minParam = boundaryOfRamp.GetEndParameter(0);
			Double maxParam = boundaryOfRamp.GetEndParameter(1);
			if (face1 != null && face2 != null)
			{
				IntersectionResultArray ir1 = null;
				// Only the first intersection is used when the face meets the curve more than
				// once.
				SetComparisonResult result1 = face1.Intersect(boundaryOfRamp, out ir1);
				if (result1 != SetComparisonResult.Disjoint)
				{
					if (ir1.Size > 0)
					{
						IntersectionResult iResult = ir1[0];
						minParam = iResult.Parameter;
					}
				}

				IntersectionResultArray ir2 = null;
				SetComparisonResult result2 = face2.Intersect(boundaryOfRamp, out ir2);
				if (result2 != SetComparisonResult.Disjoint)
				{
					if (ir2.Size > 0)
					{
						IntersectionResult iResult = ir2[0];
						maxParam = iResult.Parameter;
					}
				}
			}
			
			// MakeBound is applied to a clone so boundaryOfRamp itself stays unbounded or
			// untouched.
			var c = boundaryOfRamp.Clone();
			// MakeBound needs minParam below maxParam. If the left face meets the curve after the
			// right face does, the two parameters are swapped.
			if (minParam > maxParam)
			{
				var tmpParam = minParam;
				minParam = maxParam;
				maxParam = tmpParam;
			}
			c.MakeBound(minParam, maxParam);
			return c;

		}

		/// <summary>
		/// Reads named adaptive placement points from each instance by name prefix and builds five
		/// plan lines at Z=0 per instance. It returns true as soon as any line of one set crosses
		/// any line of the other, using GeomUtils.CurvesIntersect. An instance missing any of its
		/// six points gets no lines, so the result is false.
		/// </summary>
		public static bool CheckIfAdaptiveFamiliesOverlap(FamilyInstance itemToCheck, FamilyInstance adaptiveInstance)
		{
			bool doesIntersect = false;
			List<Curve> adaptiveCurves = new List<Curve>();
			var adaptivePoints = adaptiveInstance.GetFamilyPointPlacementReferences().ToList();
			var rightUpPoint = adaptivePoints.Where(x => x.Name.StartsWith(ParametersMy.APMBRSIdeRight_PointName)).Select(x => x.GetPointElementReference())
				.FirstOrDefault();
			var rightDownPoint = adaptivePoints.Where(x => x.Name.StartsWith(ParametersMy.APMBRSIdeRight_DownPointName)).Select(x => x.GetPointElementReference())
				.FirstOrDefault();
			var leftMediane = adaptivePoints.Where(x => x.Name.StartsWith(ParametersMy.APMBRSIdeLeft_PointName)).Select(x => x.GetPointElementReference()).FirstOrDefault();
			var leftDown = adaptivePoints.Where(x => x.Name.StartsWith(ParametersMy.APMBRSIdeLeft_DownPointName)).Select(x => x.GetPointElementReference()).FirstOrDefault();
			var sideRightMediane = adaptivePoints.Where(x => x.Name.StartsWith(ParametersMy.APMBRSIdeLeftCurve_PointName)).Select(x => x.GetPointElementReference()).FirstOrDefault();
			var sideLeftMediane = adaptivePoints.Where(x => x.Name.StartsWith(ParametersMy.APMBRSIdeRightCurve_PointName)).Select(x => x.GetPointElementReference()).FirstOrDefault();

			bool tempResut3;
			bool isFalure3 =
				rightUpPoint != null && rightDownPoint != null 
				&& leftMediane != null && leftDown != null && sideRightMediane != null && sideLeftMediane != null;
			// Flattening to Z=0 makes this a plan-view test. Two points that coincide in plan make
			// Line.CreateBound throw.
			if (isFalure3)
			{
				var line1 = Line.CreateBound(new XYZ(rightUpPoint.X, rightUpPoint.Y, 0), new XYZ(leftMediane.X, leftMediane.Y, 0));
				var line2 = Line.CreateBound(new XYZ(rightDownPoint.X, rightDownPoint.Y, 0), new XYZ(leftDown.X, leftDown.Y, 0));
				var line3 = Line.CreateBound(new XYZ(leftMediane.X, leftMediane.Y, 0), new XYZ(sideRightMediane.X, sideRightMediane.Y, 0));
				var line4 = Line.CreateBound(new XYZ(leftDown.X, leftDown.Y, 0), new XYZ(sideLeftMediane.X, sideLeftMediane.Y, 0));
				var line5 = Line.CreateBound(new XYZ(leftMediane.X, leftMediane.Y, 0), new XYZ(leftDown.X, leftDown.Y, 0));
				adaptiveCurves.Add(line1);
				adaptiveCurves.Add(line2);
				adaptiveCurves.Add(line3);
				adaptiveCurves.Add(line4);
				adaptiveCurves.Add(line5);
			}


			var itemCurves = new List<Curve>();
			var points = itemToCheck.GetFamilyPointPlacementReferences().ToList();

			var rightDownPointItem = points.Where(x => x.Name.StartsWith(ParametersMy.ABRSIdeRight_DownPointPartName)).Select(x => x.GetPointElementReference())
				.FirstOrDefault();
			var rightUpPointItem = points.Where(x => x.Name.StartsWith(ParametersMy.ABRSIdeRight_UpPointPartName)).Select(x => x.GetPointElementReference())
				.FirstOrDefault();
			var leftDownPointItem = points.Where(x => x.Name.StartsWith(ParametersMy.ABRSIdeLeft_DownPointPartName)).Select(x => x.GetPointElementReference()).FirstOrDefault();
			var leftUpPointItem = points.Where(x => x.Name.StartsWith(ParametersMy.ABRSIdeLeft_UpPointPartName)).Select(x => x.GetPointElementReference()).FirstOrDefault();
			var leftDownMediane = points.Where(x => x.Name.StartsWith(ParametersMy.ABRSIde_LeftDownMedian)).Select(x => x.GetPointElementReference()).FirstOrDefault();
			var leftUpMediane = points.Where(x => x.Name.StartsWith(ParametersMy.ABRSIde_LeftUpMedian)).Select(x => x.GetPointElementReference()).FirstOrDefault();


			bool cunditionItem =
				rightDownPointItem != null && rightUpPointItem != null 
				&& leftDownPointItem != null && leftUpPointItem != null && leftDownMediane != null 
				&& leftUpMediane != null;
			if (cunditionItem)
			{
				var line1 = Line.CreateBound(new XYZ(rightDownPointItem.X, rightDownPointItem.Y, 0), new XYZ(leftDownMediane.X, leftDownMediane.Y, 0));
				var line2 = Line.CreateBound(new XYZ(rightUpPointItem.X, rightUpPointItem.Y, 0), new XYZ(leftUpMediane.X, leftUpMediane.Y, 0));
				var line3 = Line.CreateBound(new XYZ(leftDownMediane.X, leftDownMediane.Y, 0), new XYZ(leftDownPointItem.X, leftDownPointItem.Y, 0));
				var line4 = Line.CreateBound(new XYZ(leftUpMediane.X, leftUpMediane.Y, 0), new XYZ(leftUpPointItem.X, leftUpPointItem.Y, 0));
				var line5 = Line.CreateBound(new XYZ(leftDownMediane.X, leftDownMediane.Y, 0), new XYZ(leftUpMediane.X, leftUpMediane.Y, 0));
				itemCurves.Add(line1);
				itemCurves.Add(line2);
				itemCurves.Add(line3);
				itemCurves.Add(line4);
				itemCurves.Add(line5);
			}

			foreach (Curve tempCurve1 in adaptiveCurves)
			{
				foreach (Curve tempCurve2 in itemCurves)
				{
					tempResut3 = false;

					tempResut3 = GeomUtils.CurvesIntersect(tempCurve1, tempCurve2);
					bool TestCurve = (tempResut3);
					// The break leaves only the inner loop; the outer loop keeps running, but
					// doesIntersect is never reset to false.
					if (TestCurve)
					{
						doesIntersect = true;
						break;
					}

				}
			}

			return doesIntersect;

		}
	}
}
