/*
 * Builds swept-blend solids along a wall's location curve from the geometry of elements that
 * WallEditorAdvanced.GetInstanceIds returns for the wall. The constructor gathers those elements
 * in two groups, one for flag false and one for flag true. For WallChangeType.Start it passes each
 * group's solids to BuildBlendSolids and stores the results in PrimarySolids and SecondarySolids.
 * BuildBlendSolids calls TrimCurveAgainstSolids to get a ground-level path, turns face edge loops
 * into rectangular profiles placed by their parameter on that path, and blends each adjacent pair.
 * The other methods read the document, width, location curve and largest wall solid that the
 * constructor stores, so the constructor must have completed first.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using WalEditorAdvanced;

using WallCastCreator.Data;

internal sealed class WallSolidBuilder
{
	/// <summary>
	/// Guid passed to Schema.Lookup; when no schema with it is registered, the constructor stops
	/// before reading any wall data.
	/// </summary>
	private readonly System.Guid wallCastSchemaGuid = new System.Guid("48C73B3D-8146-40BC-88DD-93E56126C237");
	
	public Wall SourceWall;
	
	/// <summary>
	/// Filled from the element group returned with flag false, and only for WallChangeType.Start.
	/// </summary>
	public List<Solid> PrimarySolids;
	
	/// <summary>
	/// Filled from the element group returned with flag true, under the same condition as
	/// PrimarySolids.
	/// </summary>
	public List<Solid> SecondarySolids;
	
	public List<Element> CutElements;

	private Document _doc;
	private Curve _locationCurve;
	private Solid _solidShadow;
	/// <summary>
	/// Wall width plus 0.1 in Revit internal units (feet); this is the full horizontal extent of
	/// every rectangular profile BuildBlendSolids builds.
	/// </summary>
	private double _width;

	/// <summary>
	/// All three lists are created before any early return, so callers get empty lists rather than
	/// null whenever the schema, the elements or their solids are missing.
	/// </summary>
	public WallSolidBuilder(WallChangeType changeType, Wall wall)
	{
		this.PrimarySolids = new List<Solid>();
		this.SecondarySolids = new List<Solid>();
		this.CutElements = new List<Element>();

		var schema = Schema.Lookup(this.wallCastSchemaGuid);
		if (schema == null) { return; }

		this._doc = wall.Document;
		this.SourceWall = wall;
		this._width = this.SourceWall.Width + 0.1;
		this._locationCurve = (wall.Location as LocationCurve).Curve.Clone();

		// Keeps a copy of only the largest-volume top-level Solid of the wall; First throws if the
		// wall geometry holds no Solid.
		this._solidShadow = SolidUtils.Clone(wall.get_Geometry(new Options()
		{
			ComputeReferences = true,
			IncludeNonVisibleObjects = true
		})
			.OfType<Solid>()
			.OrderByDescending(x => x.Volume)
			.First());

		List<Element> rvtFloorElements = new List<Element>();
		List<Element> rvtCeilingElements = new List<Element>();

		// A failing lookup is swallowed and leaves the group as an empty list.
		try
		{
			rvtFloorElements = WallEditorAdvanced
				.GetInstanceIds(this.SourceWall, false)
				.Select(GetElementAtId)
				.Where(x => x != null)
				.ToList();
		}
		catch (Exception) { }

		try
		{
			rvtCeilingElements = WallEditorAdvanced
				.GetInstanceIds(this.SourceWall, true)
				.Select(GetElementAtId2)
				.Where(x => x != null)
				.ToList();
		}
		catch (Exception) { }

		if (!CollectionChecks.rg(rvtFloorElements) && !CollectionChecks.rg(rvtCeilingElements))
		{
			InstanceVoidCutUtils
				.GetCuttingVoidInstances(this.SourceWall)
				.Select(GetElementAtId3)
				.Where(x => x != null)
				.OfType<FamilyInstance>()
				.Where(x => x.GetEntity(schema).IsValid())
				.ToList();
		}

		// The element lists do not change after the two queries, so this return depends only on
		// their results.
		if (!CollectionChecks.rg(rvtFloorElements) && !CollectionChecks.rg(rvtCeilingElements))
		{
			return;
		}

		var solidsFloor = rvtFloorElements.SelectMany(x => GeometryExtensions.GetSolidsByVolume(x)).ToList();
		var solidsCeiling = rvtCeilingElements.SelectMany(x => GeometryExtensions.GetSolidsByVolume(x)).ToList();

		var solids = new List<List<Solid>>()
		{
			solidsFloor,
			solidsCeiling
		};

		// IndexOf compares list references; the two lists are distinct objects, so index 0 is
		// always the flag-false group. Change types other than Start leave both result lists
		// empty.
		foreach (var solidList in solids)
		{
			if (!CollectionChecks.rg(solidList))
			{
				continue;
			}

			var type = changeType;
			switch (type)
			{
				case WallChangeType.Start:
				{
					if (solids.IndexOf(solidList).Equals(0))
					{
						this.PrimarySolids = this.BuildBlendSolids(solidList);
					}
					else
					{
						this.SecondarySolids = this.BuildBlendSolids(solidList);
					}
				}
				break;
			}
		}
	}

	/// <summary>
	/// Returns one swept blend per adjacent pair of profiles along the trimmed path, so at most one
	/// fewer than the number of distinct face parameters.
	/// </summary>
	public List<Solid> BuildBlendSolids(List<Solid> solidList)
	{
		var solids = solidList.Select(x => x).ToList();
		// The wall solid joins the input solids only for trimming the path; the faces used later
		// come from solidList alone.
		solids.Add(this._solidShadow);

		var shadowCurve = this.TrimCurveAgainstSolids(this._locationCurve, solids);
		var points = RevitGeometry.GetSolidVertices(new List<Solid>() { this._solidShadow });
		// Projecting the wall solid's vertices onto the path and taking the lowest and highest
		// parameters gives the wall's two ends in params2.
		var items = points
			.Select(x => x)
			.Select(x => shadowCurve.Project(x))
			.OrderBy(x => x.Parameter)
			.Select(x => new ParameterPoint()
			{
				Parameter = x.Parameter,
				Point = x.XYZPoint
			}).ToList();

		var params2 = new List<ParameterPoint>()
		{
			items.First(),
			items.Last()
		};

		var faces = solidList.SelectMany(x => x.Faces.OfType<Face>()).ToList();
		var facesXs = RevitGeometry.GetFacesConcurrently(faces);

		var bag = new ConcurrentBag<(double, XYZ, Face)>();

		// ConcurrentBag does not keep insertion order, so the results are sorted by parameter
		// below.
		Parallel.For(0, facesXs.Count, i =>
		{
			var faceX = facesXs[i];
			// Each face is represented by the midpoint of the first bounding line of its first
			// edge loop, dropped to Z = 0 and projected onto the path.
			var curveLoop = faceX.GetEdgesAsCurveLoops().First();

			var projection = shadowCurve.Project(GeometryExtensions.WithZ(RevitGeometry
				.GetBoundingLines(curveLoop)
				.First()
				.Evaluate(0.5, true), 0));

			(double geom0, XYZ pointProject, Face face) data;
			data.geom0 = projection.Parameter;
			data.pointProject = GeometryExtensions.WithZ(projection.XYZPoint, 0);
			data.face = faceX;

			bag.Add(data);
		});

		var sortedData = new List<LoopRecord>();

		if (!bag.Any())
		{
			facesXs = facesXs
				.Where(x => x.GetEdgesAsCurveLoops()
					.Any(y => y.Min(curve => curve.Length) > 0.001))
				.ToList();

			foreach (var faceX in facesXs)
			{
				var curveLoop = faceX.GetEdgesAsCurveLoops().First();

				var projectionResult = shadowCurve.Project(GeometryExtensions.WithZ(RevitGeometry
					.GetBoundingLines(curveLoop)
					.First()
					.Evaluate(0.5, true), 0));

				var data = new LoopRecord()
				{
					ExtraOffset = projectionResult.Parameter,
					Origin = GeometryExtensions.WithZ(projectionResult.XYZPoint, 0),
					SourceFace = faceX
				};

				sortedData.Add(data);
			}
		}
		else
		{
			sortedData = bag
				.OrderBy(x => x.Item1)
				.ToList()
				.Select(x => new LoopRecord()
				{
					ExtraOffset = x.Item1,
					Origin = x.Item2,
					SourceFace = x.Item3
				})
				.ToList();
		}

		// StartLength later sets the profile's vertical extent and EndLength, the lowest
		// start-point Z of the loop, its base elevation.
		foreach (var record in sortedData)
		{
			record.Orientation = sortedData.IndexOf(record);
			record.Loop = record.SourceFace.GetEdgesAsCurveLoops().First();
			record.StartLength = RevitGeometry.GetCurveLoopWidth(record.Loop);
			record.EndLength = record.Loop.Select(x => x.GetEndPoint(0).Z).Min();
		}

		// Records whose parameter values are exactly equal are collapsed to the first one.
		sortedData = sortedData
			.GroupBy(x => x.ExtraOffset)
			.Select(x => x.First())
			.OrderBy(x => x.ExtraOffset)
			.ToList();

		var sections = new List<LoopRecord>();

		// Picks, for each wall end, the record nearest to it that is not already used. When the
		// end lies strictly inside the record range, the first end takes the last record at or
		// below it and the second end takes the first record at or above it; for offsets 1, 3, 5
		// and an end at 2, the first end takes 1 and the second takes 3.
		foreach (var item in params2)
		{
			var section = sortedData
				.OrderBy(x => Math.Abs(x.ExtraOffset - item.Parameter))
				.FirstOrDefault(x => !sections.Contains(x));

			if (!sortedData.All(x => x.ExtraOffset <= item.Parameter) && !sortedData.All(x => x.ExtraOffset >= item.Parameter))
			{
				var before = sortedData.First();
				foreach (var candidate in sortedData)
				{
					if (candidate.ExtraOffset <= item.Parameter)
					{
						before = candidate;
					}
					else
					{
						break;
					}
				}

				var after = sortedData.First();
				foreach (var candidate in sortedData)
				{
					if (candidate.ExtraOffset >= item.Parameter)
					{
						after = candidate;
						break;
					}
				}

				section = params2.IndexOf(item).Equals(0) ? before : after;
			}

			sections.Add(section);

			// Tangent crossed with Z gives the horizontal direction across the path, along which
			// the base line spans half the width to each side.
			var direction = RevitGeometry.GetCurveTangentAt(item.Parameter, shadowCurve, false).CrossProduct(XYZ.BasisZ);
			var bottom = GeometryExtensions.FlattenToElevation(
				Line.CreateBound(item.Point.Add(this._width / 2 * direction.Negate()), item.Point.Add(this._width / 2 * direction)),
				section.EndLength);
			// The top is reversed so that bottom, right side, top and left side join end to end
			// into a closed loop.
			var top = bottom.CreateTransformed(Transform.CreateTranslation(XYZ.BasisZ * section.StartLength)).CreateReversed();

			var curves = new List<Curve>()
			{
				bottom,
				Line.CreateBound(bottom.GetEndPoint(1), top.GetEndPoint(0)),
				top,
				Line.CreateBound(top.GetEndPoint(1), bottom.GetEndPoint(0))
			};

			// The section is the same object as a record in sortedData, so this overwrites that
			// record's loop and moves it to the wall end.
			section.Loop = CurveLoop.Create(curves);
			section.ExtraOffset = item.Parameter;
			section.Origin = item.Point;
		}

		sections = sections
			.OrderBy(x => x.ExtraOffset)
			.ToList();

		// GetCurveLoopsWithOffset yields a parameter and a loop. EndLength is read from the old
		// loop before it is replaced, and the origin is placed on the path at that elevation.
		foreach (var record in sortedData)
		{
			var offsetLoop = RevitGeometry.GetCurveLoopsWithOffset(new List<CurveLoop>() { record.Loop }, shadowCurve).First();
			record.ExtraOffset = offsetLoop.Item1;
			record.EndLength = record.Loop.Select(x => x.GetEndPoint(0).Z).Min();
			record.Origin = GeometryExtensions.WithZ(shadowCurve.Evaluate(offsetLoop.Item1, false), record.EndLength);
			record.Loop = offsetLoop.Item2;
			record.StartLength = RevitGeometry.GetCurveLoopWidth(record.Loop);
		}

		sortedData = sortedData
			.OrderBy(x => x.ExtraOffset)
			.ToList();

		// Each loop is rebuilt as a rectangle with the same construction as the end sections.
		foreach (var record in sortedData)
		{
			var direction = RevitGeometry.GetCurveTangentAt(record.ExtraOffset, shadowCurve, false).CrossProduct(XYZ.BasisZ);
			var bottom = GeometryExtensions.FlattenToElevation(
				Line.CreateBound(record.Origin.Add(this._width / 2 * direction.Negate()), record.Origin.Add(this._width / 2 * direction)),
				record.EndLength);
			var top = bottom.CreateTransformed(Transform.CreateTranslation(XYZ.BasisZ * record.StartLength)).CreateReversed();

			var curves = new List<Curve>()
			{
				bottom,
				Line.CreateBound(bottom.GetEndPoint(1), top.GetEndPoint(0)),
				top,
				Line.CreateBound(top.GetEndPoint(1), bottom.GetEndPoint(0))
			};

			record.Loop = CurveLoop.Create(curves);
		}

		// The sections entries are the same objects that the loop above updated, so the bounds use
		// their new parameters.
		sortedData = sortedData
			.Where(x => x.ExtraOffset >= sections.First().ExtraOffset && x.ExtraOffset <= sections.Last().ExtraOffset)
			.ToList();

		sortedData = sortedData
			.GroupBy(x => x.ExtraOffset)
			.Select(x => x.First())
			.OrderBy(x => x.ExtraOffset)
			.ToList();

		var blendSolids = new List<Solid>();

		// Pairs closer than 0.001 in parameter are skipped, and a failed or null blend simply
		// leaves a gap in the result.
		for (int i = 0; i < sortedData.Count - 1; i++)
		{
			try
			{
				var offset = Math.Abs(sortedData[i].ExtraOffset - sortedData[i + 1].ExtraOffset);

				if (offset > 0.001)
				{
					var result2 = new List<LoopRecord>()
					{
						sortedData[i],
						sortedData[i + 1]
					};

					Solid solid = GeometryCreationUtilities.CreateSweptBlendGeometry(
						shadowCurve,
						result2.Select(x => x.ExtraOffset).ToList(),
						result2.Select(x => x.Loop).ToList(),
						null);
					if (solid != null) { blendSolids.Add(solid); }
				}
			}
			catch (Exception) { }
		}

		return blendSolids;
	}

	/// <summary>
	/// Finds a direction from the curve's center that meets none of the solids and returns the
	/// unbound curve opened at that point. If no such direction is found it falls back to
	/// NormalizeCurve.
	/// </summary>
	public Curve TrimCurveAgainstSolids(Curve locationCurve, List<Solid> solids)
	{
		var testCurve = GeometryExtensions.FlattenToGround(locationCurve.Clone());
		testCurve.MakeUnbound();

		var items = GeometryExtensions.MergeNearbyPoints(
			GeometryExtensions.MergeNearbyPoints(RevitGeometry.GetSolidVertices(solids), 9)
				.Select(x => testCurve.Project(x))
				.OrderBy(x => x.Parameter)
				.Select(x => x.XYZPoint),
			9);

		var tessellate = new List<XYZ>();

		// Bounds a copy between each pair of consecutive projected parameters and keeps its
		// midpoint. The last pair wraps with 2π, so params 0.5, 2 and 4 give segments [0.5, 2],
		// [2, 4] and [4, 6.78].
		for (int i = 0; i < items.Count; i++)
		{
			var next = i.Equals(items.Count - 1) ? 0 : i + 1;
			var param = new List<double>();
			if (!next.Equals(0))
			{
				param = new List<double>()
				{
					testCurve.Project(items[i]).Parameter,
					testCurve.Project(items[next]).Parameter
				};
			}
			else
			{
				param = new List<double>()
				{
					testCurve.Project(items[i]).Parameter,
					testCurve.Project(items[next]).Parameter + 2 * Math.PI
				};
			}

			Curve curve = null;
			try
			{
				curve = testCurve.Clone();
				curve.MakeBound(param.First(), param.Last());
			}
			catch { }

			if (curve != null) tessellate.Add(curve.Evaluate(0.5, true));
		}

		if (!CollectionChecks.rg(tessellate)) return this.NormalizeCurve(locationCurve);

		var offset = 1;
		// Solid Z range padded by 1 at each end sets the base and height of each test quad.
		var minSolid = solids.Select(x => x.GetBoundingBox().Min.Z).Min() - offset;
		var maxSolid = solids.Select(x => x.GetBoundingBox().Max.Z).Max() + offset;

		var height = Math.Abs(maxSolid - minSolid);
		var x1 = 0.0;
		var point = XYZ.Zero;
		// Only arcs and ellipses set a reach and center. For other curves x1 stays 0, origin and
		// origin2 coincide, building the quad fails, and the result comes from NormalizeCurve.
		var arc = locationCurve as Arc;
		if (arc != null)
		{
			x1 = arc.Radius * 5;
			point = arc.Center;
		}
		else
		{
			var ellipse = locationCurve as Ellipse;
			if (ellipse != null)
			{
				x1 = new List<double>() { ellipse.RadiusX, ellipse.RadiusY }.Max() * 5;
				point = ellipse.Center;
			}
		}

		XYZ pointOrigin = null;

		foreach (var x in tessellate)
		{
			try
			{
				var dir = GeometryExtensions.WithZ(x, 0).Subtract(GeometryExtensions.WithZ(point, 0)).Normalize();
				var origin = GeometryExtensions.WithZ(point, minSolid);
				XYZ origin2 = origin.Add(dir * x1);
				XYZ origin3 = origin2.Add(XYZ.BasisZ * height);
				XYZ origin4 = origin.Add(XYZ.BasisZ * height);

				var points = new List<XYZ>()
						{
						origin,
						origin2,
						origin3,
						origin4
						};

				// The quad is given a thin thickness on both sides so it forms a closed solid.
				var normal = dir.CrossProduct(XYZ.BasisZ).Normalize();
				var tolerance = this._doc.Application.ShortCurveTolerance;
				var quadLoop = CurveLoop.Create(points
					.Select((p, i) => (Curve)Line.CreateBound(p, points[(i + 1) % points.Count]))
					.ToList());
				// Shifting back by the tolerance and extruding twice the tolerance centers the
				// thin slab on the vertical plane from the center through the test point.
				quadLoop.Transform(Transform.CreateTranslation(normal.Negate() * tolerance));

				var solidX = GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop>() { quadLoop }, normal, 2 * tolerance);

				var flag = false;
				foreach (var solid in solids)
				{
					try
					{
						var result = BooleanOperationsUtils.ExecuteBooleanOperation(solidX, solid, BooleanOperationsType.Intersect);
						// A hit counts only when the intersection surface area is non-zero after
						// rounding to three decimals.
						if (result != null && !Math.Round(result.SurfaceArea, 3).Equals(0))
						{
							flag = true;
							break;
						}
					}
					catch { }
				}

				// The first test point whose slab misses every solid becomes the opening.
				if (!flag)
				{
					pointOrigin = x;
					break;
				}
			}
			catch { }
		}

		if (pointOrigin == null) { return this.NormalizeCurve(locationCurve); }

		var originParam = testCurve.Project(pointOrigin).Parameter;
		var param1 = originParam + 0.001;
		// Bounding from just after the opening to just before it plus 2π keeps a full loop except
		// for a 0.002 gap there.
		var param2 = originParam + 2 * Math.PI - 0.001;

		try
		{
			var clone = testCurve.Clone();
			clone.MakeBound(param1, param2);

			return clone;
		}
		catch
		{
			return this.NormalizeCurve(locationCurve);
		}
	}

	/// <summary>
	/// Flattens the curve. For an arc or ellipse it returns a nearly complete loop with a small
	/// gap, and any other curve type is returned flattened but otherwise unchanged.
	/// </summary>
	public Curve NormalizeCurve(Curve locationCurve)
	{
		var increment = 0.001;

		Curve curve = GeometryExtensions.FlattenToGround(locationCurve.Clone());
		var arc = curve as Arc;
		var ellipse = curve as Ellipse;

		double paramStart, paramEnd;

		if (arc != null)
		{
			var midPoint = arc.Evaluate(0.5, true);
			var param = arc.Project(midPoint).Parameter;
			var startEval = arc.Evaluate(param - increment, false);
			var endEval = arc.Evaluate(param + increment, false);

			var dirSS = arc.Center.Subtract(midPoint).Normalize();

			// Moving by twice the radius toward the center gives the point opposite the midpoint,
			// so the new arc runs the long way round between the two points beside the midpoint.
			midPoint = midPoint + (dirSS * 2 * arc.Radius);

			curve = Arc.Create(startEval, endEval, midPoint);

			// The half-turn about the center moves the gap to the side opposite the original
			// midpoint.
			curve = curve.CreateTransformed(Transform.CreateRotationAtPoint(XYZ.BasisZ, System.Math.PI, arc.Center));
		}
		else if (ellipse != null)
		{
			var midPoint = ellipse.Evaluate(0.5, true);
			var param = ellipse.Project(midPoint).Parameter;
			XYZ newMidPoint, forNewPoint;
			forNewPoint = ellipse.Evaluate(param - increment, false);
			newMidPoint = ellipse.Evaluate(param + increment, false);

			var dirS = GeometryExtensions.WithZ(ellipse.Center.Subtract(forNewPoint), 0);
			var dirE = GeometryExtensions.WithZ(ellipse.Center.Subtract(newMidPoint), 0);

			// Adding twice the vector to the center reflects each point through the center in
			// plan.
			forNewPoint = forNewPoint + dirS * 2;
			newMidPoint = newMidPoint + dirE * 2;

			var curveForTest = ellipse.Clone();
			curveForTest.MakeUnbound();
			paramStart = curveForTest.Project(forNewPoint).Parameter;
			paramEnd = curveForTest.Project(newMidPoint).Parameter;
			var lst = new List<double>() { paramStart, paramEnd }.OrderBy(x => x).ToList();

			var curveFwd = curveForTest.Clone();
			paramStart = lst.First();
			paramStart = paramStart + 2 * Math.PI;

			paramEnd = lst.Last();
			// Bounding from the larger parameter to the smaller plus 2π keeps the long way round,
			// for example 3.3 to 3.1 + 2π.
			curveFwd.MakeBound(paramEnd, paramStart);

			curve = curveFwd;
		}

		return curve;
	}

	/// <summary>
	/// Lookup used by the flag-false query; null results are filtered out by the caller.
	/// </summary>
	private Element GetElementAtId(ElementId item)
	{
		return this._doc.GetElement(item);
	}

	private Element GetElementAtId2(ElementId item)
	{
		return this._doc.GetElement(item);
	}

	private Element GetElementAtId3(ElementId item)
	{
		return this._doc.GetElement(item);
	}


	/// <summary>
	/// A parameter on the trimmed path paired with the projected point at that parameter.
	/// </summary>
	public sealed class ParameterPoint
	{
		public double Parameter;
		
		public XYZ Point;
	}
}
