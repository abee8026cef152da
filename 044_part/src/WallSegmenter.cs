/*
 * Picks the two outermost faces of a wall or solid and records, for each, its first edge loop, the
 * loop's height span and its shortest edge length. The shared pattern is to filter the faces and
 * key each face centre in parallel, sort by that key, then keep only the first and last entries.
 * The static builders key faces by their projection parameter on a curve, while BuildFromSolids
 * keys them by centre height. When BuildFromSolids is asked for samples, it also finds a level cut
 * curve and a flattened normal for each kept face and appends them to the static Records list.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

internal sealed class WallSegmenter
{
	/// <summary>
	/// Holds the built faces for this instance; it stays empty if the parameterless constructor is
	/// used.
	/// </summary>
	public List<WallFaceData> Segments = new List<WallFaceData>();

	public WallSegmenter()
	{
	}

	public WallSegmenter(ChainSegment segment, bool collectSamples)
	{
		// Flattens the solids of every node in the chain into one list before building, so faces
		// from all nodes compete for the lowest and highest slots.
		Segments = BuildFromSolids(segment.Nodes.SelectMany((WallInfo info) => info).ToList(), segment, collectSamples);
	}

	public WallSegmenter(ChainSegment segment, List<Solid> solids)
	{
		Segments = BuildFromSolids(solids, segment, false);
	}

	/// <summary>
	/// Shared by all instances and only ever appended to here, so samples from successive
	/// BuildFromSolids calls accumulate until something outside clears it.
	/// </summary>
	public static List<CurveSample> Records = new List<CurveSample>();

	/// <summary>
	/// The key is each face centre's parameter along the extended location curve; a centre that
	/// does not project gets 0.0, which sorts it among the lowest.
	/// </summary>
	public static List<WallFaceData> BuildFromWall(Wall wall)
	{
		Curve sliceCurve = RevitExtensions.ExtendCurve((wall.Location as LocationCurve).Curve, 0.15);
		List<Face> faces = GeometryUtils.FilterFaces(RevitExtensions.GetElementSolids(wall).SelectMany((Solid solid) => solid.Faces.Cast<Face>()).ToList());
		ConcurrentBag<(double Key, XYZ Point, Face Face)> samples = new ConcurrentBag<(double Key, XYZ Point, Face Face)>();
		// The bag receives results in no fixed order, so the sort below is what makes the first
		// and last picks meaningful.
		Parallel.For(0, faces.Count, delegate(int index)
		{
			XYZ center = GeometryUtils.GetFaceCenterPoint(faces[index]);
			IntersectionResult projection = sliceCurve.Project(center);
			samples.Add((projection?.Parameter ?? 0.0, center, faces[index]));
		});
		List<(double Key, XYZ Point, Face Face)> ordered = samples.OrderBy(((double Key, XYZ Point, Face Face) sample) => sample.Key).ToList();
		// Only the extremes survive. With a single face, both entries are that same face, and with
		// no faces First throws.
		ordered = new List<(double Key, XYZ Point, Face Face)>
		{
			ordered.First(),
			ordered.Last()
		};
		List<WallFaceData> segments = ordered.Select(((double Key, XYZ Point, Face Face) sample) => new WallFaceData
		{
			Face = sample.Face
		}).ToList();
		for (int i = 0; i < segments.Count; i++)
		{
			segments[i].Index = i;
			segments[i].Loop = segments[i].Face.GetEdgesAsCurveLoops().First();
			// Start is the vertical span of the loop, not a position.
			segments[i].Start = MeasureLoopExtent(segments[i].Loop);
			// End is the length of the loop's shortest curve.
			segments[i].End = segments[i].Loop.Select((Curve curve) => curve.Length).Min((double length) => length);
			segments[i].Wall = wall;
		}
		return segments;
	}

	public static List<WallFaceData> BuildFromSolidCurve(Solid solid, Curve cutter)
	{
		List<Face> faces = GeometryUtils.FilterFaces(solid.Faces.Cast<Face>().ToList());
		ConcurrentBag<(double Key, XYZ Point, Face Face)> samples = new ConcurrentBag<(double Key, XYZ Point, Face Face)>();
		Parallel.For(0, faces.Count, delegate(int index)
		{
			XYZ center = GeometryUtils.GetFaceCenterPoint(faces[index]);
			IntersectionResult projection = cutter.Project(center);
			samples.Add((projection?.Parameter ?? 0.0, center, faces[index]));
		});
		List<(double Key, XYZ Point, Face Face)> ordered = samples.OrderBy(((double Key, XYZ Point, Face Face) sample) => sample.Key).ToList();
		ordered = new List<(double Key, XYZ Point, Face Face)>
		{
			ordered.First(),
			ordered.Last()
		};
		List<WallFaceData> segments = ordered.Select(((double Key, XYZ Point, Face Face) sample) => new WallFaceData
		{
			Face = sample.Face
		}).ToList();
		for (int i = 0; i < segments.Count; i++)
		{
			segments[i].Index = i;
			segments[i].Loop = segments[i].Face.GetEdgesAsCurveLoops().First();
			segments[i].Start = MeasureLoopExtent(segments[i].Loop);
			segments[i].End = segments[i].Loop.Select((Curve curve) => curve.Length).Min((double length) => length);
		}
		return segments;
	}

	/// <summary>
	/// Faces are chosen by their parameter on startCurve, then the two picks are reordered so that
	/// the one nearer the extended endCurve comes first.
	/// </summary>
	public static List<WallFaceData> BuildFromSolidCurves(Solid solid, Curve startCurve, Curve endCurve)
	{
		List<Face> faces = GeometryUtils.FilterFaces(solid.Faces.Cast<Face>().ToList());
		ConcurrentBag<(double Key, XYZ Point, Face Face)> samples = new ConcurrentBag<(double Key, XYZ Point, Face Face)>();
		Parallel.For(0, faces.Count, delegate(int index)
		{
			XYZ center = GeometryUtils.GetFaceCenterPoint(faces[index]);
			IntersectionResult projection = startCurve.Project(center);
			samples.Add((projection?.Parameter ?? 0.0, center, faces[index]));
		});
		List<(double Key, XYZ Point, Face Face)> ordered = samples.OrderBy(((double Key, XYZ Point, Face Face) sample) => sample.Key).ToList();
		ordered = new List<(double Key, XYZ Point, Face Face)>
		{
			ordered.First(),
			ordered.Last()
		};
		endCurve = RevitExtensions.ExtendCurve(endCurve.Clone(), 0.05);
		// A centre that cannot be projected gets double.MaxValue as its distance, which puts that
		// face last.
		ordered = ordered.OrderBy(((double Key, XYZ Point, Face Face) sample) => endCurve.Project(sample.Point)?.Distance ?? double.MaxValue).ToList();
		List<WallFaceData> segments = ordered.Select(((double Key, XYZ Point, Face Face) sample) => new WallFaceData
		{
			Face = sample.Face
		}).ToList();
		for (int i = 0; i < segments.Count; i++)
		{
			segments[i].Index = i;
			segments[i].Loop = segments[i].Face.GetEdgesAsCurveLoops().First();
			segments[i].Start = MeasureLoopExtent(segments[i].Loop);
			segments[i].End = segments[i].Loop.Select((Curve curve) => curve.Length).Min((double length) => length);
		}
		return segments;
	}

	/// <summary>
	/// Keys each face by the Z of its centre, so the result is the lowest face followed by the
	/// highest.
	/// </summary>
	public List<WallFaceData> BuildFromSolids(List<Solid> solids, ChainSegment source, bool collectSamples)
	{
		List<Face> faces = GeometryUtils.FilterFaces(solids.SelectMany((Solid solid) => solid.Faces.Cast<Face>()).ToList());
		ConcurrentBag<(double Key, XYZ Point, Face Face)> samples = new ConcurrentBag<(double Key, XYZ Point, Face Face)>();
		Parallel.For(0, faces.Count, delegate(int index)
		{
			XYZ center = GeometryUtils.GetFaceCenterPoint(faces[index]);
			samples.Add((center.Z, center, faces[index]));
		});
		List<(double Key, XYZ Point, Face Face)> ordered = samples.OrderBy(((double Key, XYZ Point, Face Face) sample) => sample.Key).ToList();
		ordered = new List<(double Key, XYZ Point, Face Face)>
		{
			ordered.First(),
			ordered.Last()
		};
		List<WallFaceData> segments = ordered.Select(((double Key, XYZ Point, Face Face) sample) => new WallFaceData
		{
			Face = sample.Face
		}).ToList();
		for (int i = 0; i < segments.Count; i++)
		{
			segments[i].Index = i;
			segments[i].Loop = segments[i].Face.GetEdgesAsCurveLoops().First();
			segments[i].Start = MeasureLoopExtent(segments[i].Loop);
			segments[i].End = segments[i].Loop.Select((Curve curve) => curve.Length).Min((double length) => length);
			// Everything after this point only builds a CurveSample; segments are complete without
			// it.
			if (!collectSamples)
			{
				continue;
			}
			Curve span = FindFaceEdgeCurve(segments[i].Face);
			if (span == null)
			{
				List<Curve> loopCurves = segments[i].Loop.ToList();
				// A line counts as vertical when its direction crossed with the Z axis is zero
				// length, meaning it runs parallel to Z.
				List<Curve> verticalLines = loopCurves.Where((Curve curve) => curve is Line).Cast<Line>().Where((Line line) => line.Direction.CrossProduct(XYZ.BasisZ).IsZeroLength()).Cast<Curve>().ToList();
				// The non-vertical curves are ordered shortest first, so the first flat curve
				// found is the shortest flat one.
				List<Curve> candidates = loopCurves.Except(verticalLines).OrderBy((Curve curve) => curve.Length).ToList();
				foreach (Curve candidate in candidates)
				{
					List<XYZ> points = candidate.Tessellate().ToList();
					// Rounding to 5 decimals treats a curve as level when all its tessellated
					// points match the first point's Z at that precision.
					if (points.All((XYZ point) => Math.Round(point.Z, 5) == Math.Round(points[0].Z, 5)))
					{
						span = RevitExtensions.FlattenToZero(candidate);
						break;
					}
				}
				if (span == null)
				{
					Curve fallback = null;
					// The fallback is the shortest line if there is one, else the shortest arc,
					// else the shortest curve of any kind. If there are no candidates, First
					// throws.
					if (candidates.Any((Curve curve) => curve is Line))
					{
						fallback = candidates.First((Curve curve) => curve is Line);
					}
					else if (candidates.Any((Curve curve) => curve is Arc))
					{
						fallback = candidates.First((Curve curve) => curve is Arc);
					}
					else
					{
						fallback = candidates.First();
					}
					// Any model change made inside this transaction is discarded by RollBack; only
					// the curve object computed within it is kept.
					using (Transaction transaction = new Transaction(RevitSession.ActiveDocument))
					{
						transaction.Start(StringDecoder.Decode(117546633));
						Curve projected = RevitExtensions.ProjectToPlanView(fallback, 0.0);
						if (projected != null)
						{
							span = projected;
						}
						else
						{
							try
							{
								// If building the spline throws, a straight line between the
								// fallback's endpoints, dropped to Z 0, is used instead.
								span = HermiteSpline.Create(fallback.Tessellate(), false);
							}
							catch
							{
								span = Line.CreateBound(RevitExtensions.WithZ(fallback.GetEndPoint(0), 0.0), RevitExtensions.WithZ(fallback.GetEndPoint(1), 0.0));
							}
						}
						transaction.RollBack();
					}
				}
			}
			XYZ normal = new XYZ();
			// For planar faces the stored normal is FaceNormal with its Z removed, rescaled to
			// unit length.
			if (segments[i].Face is PlanarFace planarFace)
			{
				normal = RevitExtensions.WithZ(planarFace.FaceNormal, 0.0).Normalize();
			}
			else
			{
				UV uv = null;
				if (span != null)
				{
					// Evaluating at normalized parameter 0.5 takes the span's midpoint, which is
					// then projected onto the face to choose where to sample the normal.
					XYZ middle = span.Evaluate(0.5, true);
					IntersectionResult projection = segments[i].Face.Project(middle);
					if (projection != null)
					{
						uv = RevitExtensions.CloneUV(projection.UVPoint);
					}
				}
				if (uv == null)
				{
					// Used when there is no span or the midpoint does not project onto the face.
					uv = GetFaceCenterUV(segments[i].Face);
				}
				normal = RevitExtensions.WithZ(segments[i].Face.ComputeNormal(uv), 0.0).Normalize();
			}
			CurveSample record = new CurveSample
			{
				SampleIndex = source.Index,
				SampleCount = i,
				Anchor = normal,
				Span = span
			};
			Records.Add(record);
		}
		return segments;
	}

	public Curve FindFaceEdgeCurve(Face face)
	{
		// Keeps only the non-vertical straight edges of the face's first loop. If there are none,
		// Last on the empty list throws.
		List<Line> lines = face.GetEdgesAsCurveLoops().First().Where((Curve curve) => curve is Line).Cast<Line>().Where((Line line) => !line.Direction.CrossProduct(XYZ.BasisZ).IsZeroLength()).ToList();
		Line longestEdge = lines.OrderBy((Line line) => line.Length).Last();
		// The longest edge is parallel to itself, so it is always kept along with every other edge
		// parallel to it.
		lines = lines.Where((Line line) => line.Direction.CrossProduct(longestEdge.Direction).IsZeroLength()).ToList();
		List<XYZ> endPoints = lines.SelectMany((Line line) => new XYZ[]
		{
			line.GetEndPoint(0),
			line.GetEndPoint(1)
		}).OrderBy((XYZ point) => point.Z).ToList();
		// The cut height is halfway between the lowest and highest endpoints. For example,
		// endpoints at Z 2 and Z 10 give a height of 6.
		double height = (endPoints.Last().Z + endPoints.First().Z) / 2.0;
		List<XYZ> points = new List<XYZ>();
		foreach (CurveLoop loop in face.GetEdgesAsCurveLoops())
		{
			List<XYZ> loopPoints = loop.Select((Curve curve) => curve.GetEndPoint(0)).ToList();
			points.AddRange(loopPoints);
		}
		// The rectangle covers every loop's start points in plan, padded by 1 on each side, so it
		// overhangs the face at the chosen height.
		double minX = points.Min((XYZ point) => point.X) - 1.0;
		double maxX = points.Max((XYZ point) => point.X) + 1.0;
		double minY = points.Min((XYZ point) => point.Y) - 1.0;
		double maxY = points.Max((XYZ point) => point.Y) + 1.0;
		XYZ corner1 = new XYZ(minX, minY, height);
		XYZ corner2 = new XYZ(minX, maxY, height);
		XYZ corner3 = new XYZ(maxX, maxY, height);
		XYZ corner4 = new XYZ(maxX, minY, height);
		TessellatedFace quad = new TessellatedFace(new List<XYZ> { corner1, corner2, corner3, corner4 }, ElementId.InvalidElementId);
		Face cutter = null;
		// Builds a single-quad shape and takes the first face of the resulting solid to use as a
		// horizontal cutting plane.
		TessellatedShapeBuilder builder = new TessellatedShapeBuilder
		{
			Fallback = TessellatedShapeBuilderFallback.Salvage,
			Target = TessellatedShapeBuilderTarget.Solid
		};
		builder.OpenConnectedFaceSet(true);
		builder.AddFace(quad);
		builder.CloseConnectedFaceSet();
		builder.Build();
		TessellatedShapeBuilderResult result = builder.GetBuildResult();
		if (result.Outcome != TessellatedShapeBuilderOutcome.Nothing)
		{
			Solid solid = result.GetGeometricalObjects().Where((GeometryObject geometry) => geometry is Solid).Cast<Solid>().FirstOrDefault();
			if (solid != null)
			{
				cutter = solid.Faces.Cast<Face>().FirstOrDefault();
			}
		}
		if (cutter == null)
		{
			return null;
		}
		Curve intersection;
		// Returns the curve where that plane crosses the face, or null if the face is not reported
		// as intersecting.
		if (cutter.Intersect(face, out intersection) == FaceIntersectionFaceResult.Intersecting)
		{
			return intersection;
		}
		return null;
	}

	public static double MeasureLoopExtent(CurveLoop loop)
	{
		// Only the loop's curve start points are measured. Sorting them by X does not affect the Z
		// range taken next.
		List<XYZ> points = loop.Select((Curve curve) => curve.GetEndPoint(0)).OrderBy((XYZ point) => point.X).ToList();
		double extent = Math.Abs(points.Max((XYZ point) => point.Z) - points.Min((XYZ point) => point.Z));
		// Results are floored at a small minimum, so a loop spanning Z 0 to 3 gives 3 while a
		// level loop gives the floor value instead of 0.
		return (extent < 0.0032808398950131233) ? 0.0032808398950131233 : extent;
	}

	public UV GetFaceCenterUV(Face face)
	{
		BoundingBoxUV box = face.GetBoundingBox();
		// Returns the midpoint of the face's UV bounding box; for example, Min (0,0) and Max (4,2)
		// give (2,1).
		return box.Min.Add(box.Max).Multiply(0.5);
	}
}
