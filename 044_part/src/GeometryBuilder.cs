/*
 * Chooses neighbouring ConnectionData entries by angle, keeps CurveLoopInfo lists ordered by
 * rounded Offset, assigns edge roles, and turns pairs of loops into Revit solids. Angles and
 * offsets are compared after RevitExtensions.Round2, so values that agree once rounded count as
 * equal. BuildBlendSolids drives the geometry. For each pair of neighbouring loops it may rebuild
 * the profiles with CreateSlotLoop, re-parameterises them along a path, sweeps a blend, and trims
 * the blend against wall faces with OffsetLoopEnds and OffsetLoopSides; UnionSolids can then merge
 * the results. Inside those two methods, failed Revit geometry calls are caught, and the affected
 * solid is dropped or kept unmerged instead of raising.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

internal static partial class GeometryBuilder
{
	/// <summary>
	/// Returns position unchanged, paired with at most two cap entries around pt.Angle. The case
	/// depends on how many entries match the rounded angle: none gives the bracketing pair, one
	/// gives that entry's neighbours, and several give the match nearest a session start point plus
	/// one neighbour.
	/// </summary>
	public static (LineLayouts.ApproachSide, List<ConnectionData>) PickBoundarySegments(List<ConnectionData> cap, SolidGroupBuilder pt, LineLayouts.ApproachSide position)
	{
		List<ConnectionData> newCap = new();
		bool isCapGivenZAnInterval = cap.Any(s => RevitExtensions.Round2(pt.Angle).Equals(RevitExtensions.Round2(s.Angle)));
		bool isCapGivenZInBasePoint = !isCapGivenZAnInterval;
		// The loop assumes cap is ordered by ascending Angle; counterK ends at the first entry
		// whose angle reaches pt.Angle, or at the last entry when none does.
		if (isCapGivenZInBasePoint)
		{
			// Example with angles [0, 90, 180]: pt.Angle 120 stops at t = 2 and yields [90, 180];
			// -10 stops at t = 0, is bumped to 1 and yields [0, 90]; 200 never stops and yields
			// [90, 180].
			int counterK = cap.Count - 1;
			int t;
			for (t = 0; t < cap.Count; t++)
			{
				if (Math.Abs(pt.Angle - cap[t].Angle) > 0.001)
				{
					if (pt.Angle > cap[t].Angle)
					{
						continue;
					}
					else
					{
						counterK = t;
						break;
					}
				}
				else
				{
					counterK = t;
					break;
				}
			}
			// Moving from 0 to 1 keeps counterK - 1 a valid index, so this branch needs cap to
			// hold at least two entries.
			if (counterK.Equals(0))
			{
				counterK++;
			}
			newCap.Add(cap[counterK - 1]);
			newCap.Add(cap[counterK]);
		}
		else
		{
			bool isCapGivenZAnIntervalBreaker = cap.Where(s => RevitExtensions.Round2(pt.Angle).Equals(RevitExtensions.Round2(s.Angle))).Count() > 1;
			bool isNotCapGivenZAnIntervalBreaker = !isCapGivenZAnIntervalBreaker;
			if (isNotCapGivenZAnIntervalBreaker)
			{
				// Exactly one entry matches. An end entry is returned with its single neighbour,
				// but an interior match is replaced by the entries on both sides of it.
				ConnectionData lineItem = cap.FirstOrDefault(s => RevitExtensions.Round2(pt.Angle).Equals(RevitExtensions.Round2(s.Angle)));
				int counter = cap.IndexOf(lineItem);
				bool isFirstItem = counter.Equals(0);
				if (isFirstItem)
				{
					newCap.Add(cap[counter]);
					newCap.Add(cap[counter + 1]);
				}
				else
				{
					bool isLastItem = counter.Equals(cap.Count - 1);
					if (isLastItem)
					{
						newCap.Add(cap[counter - 1]);
						newCap.Add(cap[counter]);
					}
					else
					{
						newCap.Add(cap[counter - 1]);
						newCap.Add(cap[counter + 1]);
					}
				}
			}
			else
			{
				List<ConnectionData> listForEvaluating = cap.Where(s => RevitExtensions.Round2(pt.Angle).Equals(RevitExtensions.Round2(s.Angle))).ToList();
				// Several entries share the angle. The Left side measures against the first
				// session start point and any other side against the last.
				XYZ point = position.Equals(LineLayouts.ApproachSide.Left) ? RevitSession.StartPoints.First()
					: RevitSession.StartPoints.Last();
				// The match whose Z is nearest that start point is kept. The second match is only
				// used to decide which direction the neighbour is taken from.
				ConnectionData firstItem = listForEvaluating.OrderBy(s => Math.Abs(s.Position.Z - point.Z))
					.First();
				ConnectionData secondItem = listForEvaluating.Except(new List<ConnectionData>(1)
				{
					firstItem
				}).First();
				int firstItemIndex = cap.IndexOf(firstItem);
				int secondItemIndex = cap.IndexOf(secondItem);
				bool isFirstBeforeSecond = firstItemIndex < secondItemIndex;
				// The neighbour is taken on the side away from the other match: the previous entry
				// when firstItem comes earlier, the next entry otherwise. At a list end, only
				// firstItem is returned.
				if (isFirstBeforeSecond)
				{
					bool isFirstItemNotFirst = firstItemIndex > 0;
					if (isFirstItemNotFirst)
					{
						newCap.Add(cap[firstItemIndex - 1]);
					}
					newCap.Add(firstItem);
				}
				else
				{
					newCap.Add(firstItem);
					bool isFirstItemNotTheLast = firstItemIndex < cap.Count - 1;
					if (isFirstItemNotTheLast)
					{
						newCap.Add(cap[firstItemIndex + 1]);
					}
				}
			}
		}
		return (position, newCap);
	}

	/// <summary>
	/// Mutates and returns the same list. An edge whose offset equals existing ones goes after
	/// them; for example, inserting 2.0 into [1.0, 2.0, 2.0, 3.0] lands at index 3.
	/// </summary>
	public static List<CurveLoopInfo> InsertEdgeSorted(CurveLoopInfo edge, List<CurveLoopInfo> edges)
	{
		// The edge goes before the first entry with a strictly higher rounded Offset; when none is
		// higher, insertIndex stays at the end and the edge is put at the back.
		int insertIndex = edges.Count;
		for (int i = 0; i < edges.Count; i++)
		{
			bool isLower = RevitExtensions.Round2(edge.Offset) < RevitExtensions.Round2(edges[i].Offset);
			if (isLower)
			{
				insertIndex = i;
				break;
			}
		}
		edges.Insert(insertIndex, edge);
		return edges;
	}

	/// <summary>
	/// The fallback is the extended base curve, returned if no loop curve gives a projection. Each
	/// curve is lengthened by 0.05 before projecting, so points just past an end still count, but
	/// the unextended curve is returned.
	/// </summary>
	public static Curve NearestCurve(XYZ point, ChainSegment segment)
	{
		Curve nearestCurve = RevitExtensions.ExtendCurve(segment.Loop.BaseCurve, 0.05);
		double minDistance = double.MaxValue;
		foreach (Curve curve in segment.Loop)
		{
			Curve extendedCurve = RevitExtensions.ExtendCurve(curve, 0.05);
			IntersectionResult projection = extendedCurve.Project(RevitExtensions.WithZ(point, 0.0));
			// Projection uses the point flattened to Z = 0. Since only a strictly larger distance
			// is rejected, a later curve at an equal distance replaces an earlier one.
			bool isFarther = projection == null || projection.Distance > minDistance;
			if (!isFarther)
			{
				nearestCurve = curve;
				minDistance = projection.Distance;
			}
		}
		return nearestCurve;
	}

	/// <summary>
	/// Sets Kind on every edge of subCap. The lists are compared only by their first and last
	/// angles and must be non-empty whenever the comparison is reached.
	/// </summary>
	public static void ClassifyPanelEdges(ExportBatch subCap,
		List<ConnectionData> firstNotEmptyListToNextLinks,
		List<ConnectionData> secondNotEmptyListToNextLinks,
		List<ConnectionData> firstNonespecifiedCap)
	{
		// Unprocessed batches are marked unusable and skip all angle tests, so the lists are not
		// read.
		if (!subCap.IsProcessed)
		{
			subCap.Edges.ForEach(s => s.Kind = LineLayouts.EdgeRole.NotToBeUsed);
			return;
		}
		double angle = RevitExtensions.Round2(subCap.Source.Angle);
		// When the source angle matches the first angle of firstNonespecifiedCap, only the last
		// edge becomes the boundary; when it matches the last angle, only the first edge does. If
		// both ends share that angle, this first branch wins.
		if (angle.Equals(RevitExtensions.Round2(firstNonespecifiedCap.First().Angle)))
		{
			for (int t = 0; t < subCap.Edges.Count; t++)
			{
				bool isLastItem = t.Equals(subCap.Edges.Count - 1);
				if (isLastItem)
				{
					subCap.Edges[t].Kind = LineLayouts.EdgeRole.LineBoundary;
					continue;
				}
				subCap.Edges[t].Kind = LineLayouts.EdgeRole.LineCentral;
			}
		}
		else
		{
			angle = RevitExtensions.Round2(subCap.Source.Angle);
			if (angle.Equals(RevitExtensions.Round2(firstNonespecifiedCap.Last().Angle)))
			{
				for (int u = 0; u < subCap.Edges.Count; u++)
				{
					if (u.Equals(0))
					{
						subCap.Edges[u].Kind = LineLayouts.EdgeRole.LineBoundary;
					}
					else
					{
						subCap.Edges[u].Kind = LineLayouts.EdgeRole.LineCentral;
					}
				}
			}
			else
			{
				subCap.Edges.ForEach(delegate (CurveLoopInfo s)
				{
					s.Kind = LineLayouts.EdgeRole.LineCentral;
				});
			}
		}
		// Only a LineBoundary edge can reach this step. It becomes LineStart when the source angle
		// equals either end angle of the first list.
		bool isPositionFixed;
		foreach (CurveLoopInfo region2 in subCap.Edges)
		{
			isPositionFixed = region2.Kind.Equals(LineLayouts.EdgeRole.NotToBeUsed) || region2.Kind.Equals(LineLayouts.EdgeRole.LineCentral);
			if (!isPositionFixed)
			{
				angle = RevitExtensions.Round2(subCap.Source.Angle);
				if (angle.Equals(RevitExtensions.Round2(firstNotEmptyListToNextLinks.First().Angle)))
				{
					region2.Kind = LineLayouts.EdgeRole.LineStart;
					continue;
				}
				angle = RevitExtensions.Round2(subCap.Source.Angle);
				if (angle.Equals(RevitExtensions.Round2(firstNotEmptyListToNextLinks.Last().Angle)))
				{
					region2.Kind = LineLayouts.EdgeRole.LineStart;
				}
			}
		}
		// A LineBoundary or LineStart edge is tested against the second list. It ends as LineEnd
		// if only the second list matches, or Unspecified if both lists matched.
		bool isLeftSideAngle;
		foreach (CurveLoopInfo region in subCap.Edges)
		{
			isLeftSideAngle = region.Kind.Equals(LineLayouts.EdgeRole.NotToBeUsed) || region.Kind.Equals(LineLayouts.EdgeRole.LineCentral);
			if (!isLeftSideAngle)
			{
				angle = RevitExtensions.Round2(subCap.Source.Angle);
				if (angle.Equals(RevitExtensions.Round2(secondNotEmptyListToNextLinks.First().Angle)))
				{
					if (region.Kind.Equals(LineLayouts.EdgeRole.LineStart))
					{
						region.Kind = LineLayouts.EdgeRole.Unspecified;
					}
					else
					{
						region.Kind = LineLayouts.EdgeRole.LineEnd;
					}
					continue;
				}
				angle = RevitExtensions.Round2(subCap.Source.Angle);
				if (angle.Equals(RevitExtensions.Round2(secondNotEmptyListToNextLinks.Last().Angle)))
				{
					if (region.Kind.Equals(LineLayouts.EdgeRole.LineStart))
					{
						region.Kind = LineLayouts.EdgeRole.Unspecified;
					}
					else
					{
						region.Kind = LineLayouts.EdgeRole.LineEnd;
					}
				}
			}
		}
	}

	/// <summary>
	/// Walks consecutive pairs of region, which callers are expected to keep ordered by Offset, for
	/// example via InsertEdgeSorted. Each pair yields at most one solid.
	/// </summary>
	public static List<Solid> BuildBlendSolids(ChainSegment rgs,
		List<CurveLoopInfo> region)
	{
		List<Solid> solids = new();
		int v;
		for (v = 0; v < region.Count - 1; v++)
		{
			double elevationDifference = Math.Abs(region[v].Offset - region[v + 1].Offset);
			// Pairs whose offsets differ by 0.01 or less produce nothing.
			bool isElevationDifferenceEmpty = elevationDifference <= 0.01;
			if (isElevationDifferenceEmpty)
			{
				continue;
			}
			// The pair is cloned so the origin, loop and offset rewrites below leave the caller's
			// entries untouched.
			List<CurveLoopInfo> currentList = new() { CurveLoopInfo.Clone(region[v]), CurveLoopInfo.Clone(region[v + 1]) };
			currentList.ForEach(MarkEdgeFlag);
			List<XYZ> regionPoints = currentList.Select(s => s.Origin).ToList();
			Curve regionLocation = GetTheClosestIntersection(regionPoints, rgs, out Wall wall, out Curve intersector);
			bool isThereIntersector = intersector != null;
			if (isThereIntersector)
			{
				foreach (CurveLoopInfo lqItem in currentList)
				{
					int k;
					for (k = 0; k < 2; k++)
					{
						// An item whose plan origin lies within 0.1 of a path end is moved onto
						// the matching intersector end at its own Z. Its loop is rebuilt as a slot
						// whose width comes from the old loop and whose height is the old loop's Z
						// span. Only the first matching end is used per item.
						XYZ regionEndPoint = RevitExtensions.WithZ(regionLocation.GetEndPoint(k), 0.0);
						double regionPointDistance = regionEndPoint.DistanceTo(RevitExtensions.WithZ(lqItem.Origin, 0.0));
						bool isRegionEndPointClosestToCap = regionPointDistance < 0.1;
						if (isRegionEndPointClosestToCap)
						{
							// The path itself becomes the intersector, so a later item in the pair
							// is tested against the intersector's ends.
							regionLocation = intersector.Clone();
							double leftAngle = RevitExtensions.GetMinZ(lqItem.Loop);
							double rightAngle = RevitExtensions.GetMaxZ(lqItem.Loop);
							double width = GeometryUtils.GetLoopWidth(lqItem.Loop);
							double sideWidth = Math.Abs(rightAngle - leftAngle);
							XYZ newStart = RevitExtensions.WithZ(intersector.GetEndPoint(k), lqItem.Origin.Z);
							lqItem.Origin = newStart;
							lqItem.Loop = CreateSlotLoop(newStart, regionLocation, width, sideWidth);
							break;
						}
					}
				}
			}
			foreach (CurveLoopInfo lqItemFor in currentList)
			{
				// Offset is overwritten with the value OrderLoopsByParameter pairs with the loop
				// along the path. From here on, Offset is the blend parameter rather than the
				// original offset.
				List<ValueTuple<double, CurveLoop>> levelSpecifiedCaps = GeometryUtils.OrderLoopsByParameter(new List<CurveLoop>() { lqItemFor.Loop }, regionLocation);
				(lqItemFor.Offset, lqItemFor.Loop) = levelSpecifiedCaps.First();
			}
			currentList = currentList.OrderBy(s => s.Offset).ToList();
			// The value reused here is the plan distance between the two origins. A pair that
			// collapses to one plan point is skipped.
			elevationDifference = RevitExtensions.WithZ(currentList.First().Origin, 0.0).DistanceTo(RevitExtensions.WithZ(currentList.Last().Origin, 0.0));
			bool isNotEmptyElevation = elevationDifference > 0.01;
			if (!isNotEmptyElevation)
			{
				continue;
			}
			try
			{
				List<double> list = currentList.Select(s => s.Offset).ToList();
				List<CurveLoop> profiles = currentList.Select(s => s.Loop).ToList();
				// Any exception from the sweep or the trimming below lands in the outer catch, so
				// that pair contributes no solid.
				Solid regionSolid = GeometryCreationUtilities.CreateSweptBlendGeometry(regionLocation, list, profiles, null);
				if (wall?.IsValidObject ?? false)
				{
					List<WallFaceData> wallFaces = WallSegmenter.BuildFromWall(wall);
					foreach (WallFaceData arrayItem in wallFaces)
					{
						// Normal and origin come from the face at UV (0, 0), replaced by the exact
						// values for planar faces.
						XYZ normal = arrayItem.Face.ComputeNormal(new UV());
						XYZ origin = arrayItem.Face.Evaluate(new UV());
						bool isMoreInfoNeeded = arrayItem.Face is PlanarFace;
						if (isMoreInfoNeeded)
						{
							normal = ((PlanarFace)arrayItem.Face).FaceNormal;
							origin = ((PlanarFace)arrayItem.Face).Origin;
						}
						try
						{
							// For a straight path, the solid is cut by the face plane with the
							// normal reversed. A cut that fails or leaves zero rounded volume
							// keeps the previous solid.
							if (regionLocation is Line)
							{
								Plane dissoveTargetHalfSpace = Plane.CreateByNormalAndOrigin(normal.Negate(), origin);
								try
								{
									Solid nonRoofedRegionSolid = BooleanOperationsUtils.CutWithHalfSpace(regionSolid, dissoveTargetHalfSpace);
									if (nonRoofedRegionSolid != null && !RevitExtensions.Round2(nonRoofedRegionSolid.Volume).Equals(0.0))
									{
										regionSolid = SolidUtils.Clone(nonRoofedRegionSolid);
									}
								}
								catch { }
							}
							else
							{
								// For a curved path, the face outline is reshaped by
								// OffsetLoopEnds using solid Z bounds from GeometryUtils. It is
								// then grown by 0.1 with OffsetLoopSides, extruded along the face
								// normal by the wall width, and subtracted.
								CurveLoop currentLoop = arrayItem.Face.GetEdgesAsCurveLoops().First();
								currentLoop = OffsetLoopEnds(currentLoop, GeometryUtils.GetMinZMinusOffset(regionSolid, 1.0), GeometryUtils.GetMaxZOffset(regionSolid, 1.0));
								currentLoop = OffsetLoopSides(currentLoop, 1.0E-1);
								Solid profileCapSolid = GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop>()
								{
									currentLoop
								}, normal, wall.Width);
								regionSolid = BooleanOperationsUtils.ExecuteBooleanOperation(regionSolid, profileCapSolid, BooleanOperationsType.Difference);
							}
						}
						catch (Exception)
						{
							// After a failure, a straight path retries the half-space cut, while a
							// curved path leaves this face untrimmed.
							if (regionLocation is Line)
							{
								Plane dissoveHalfSpaceAfter = Plane.CreateByNormalAndOrigin(normal.Negate(), origin);
								try
								{
									Solid nonRoofedRegionSolid3 = BooleanOperationsUtils.CutWithHalfSpace(regionSolid, dissoveHalfSpaceAfter);
									if (nonRoofedRegionSolid3 != null && !RevitExtensions.Round2(nonRoofedRegionSolid3.Volume).Equals(0.0))
									{
										regionSolid = SolidUtils.Clone(nonRoofedRegionSolid3);
									}
								}
								catch { }
							}
						}
					}
				}
				if (regionSolid != null)
				{
					solids.Add(regionSolid);
				}
			}
			catch (Exception)
			{
			}
		}
		return solids;
	}

	/// <summary>
	/// Lists with fewer than two solids are returned as the same instance. Otherwise the solids are
	/// unioned left to right, and the result is a single merged solid or, if any union throws, a
	/// copy of the original list.
	/// </summary>
	public static List<Solid> UnionSolids(List<Solid> topSolids)
	{
		if (topSolids.Count < 2)
		{
			return topSolids;
		}
		List<Solid> initialTopSolids = topSolids.Select(s => s).ToList();
		Solid mergedSolid = topSolids.First();
		try
		{
			for (int runCapSolidCounter = 1; runCapSolidCounter < topSolids.Count; runCapSolidCounter++)
			{
				mergedSolid = BooleanOperationsUtils.ExecuteBooleanOperation(mergedSolid, topSolids[runCapSolidCounter], BooleanOperationsType.Union);
			}
		}
		catch (Exception)
		{
			mergedSolid = null;
		}
		if (mergedSolid != null)
		{
			initialTopSolids = new List<Solid>
			{
				mergedSolid
			};
		}
		return initialTopSolids;
	}

	/// <summary>
	/// Builds a vertical rectangle centred on upperPoint across the plan tangent of
	/// wallLocationLine, with its first edge at upperPoint's Z. For example, width 0.5 and height
	/// difference 3 give a 0.5 by 3 rectangle rising from that Z for a positive difference.
	/// </summary>
	public static CurveLoop CreateSlotLoop(XYZ upperPoint,
		Curve wallLocationLine,
		double wallWidth,
		double wallHeightDifference)
	{
		// The tangent crossed with the Z axis gives the horizontal direction perpendicular to the
		// curve in plan.
		XYZ upperPointNormal = GeometryUtils.GetCurveTangentAtPoint(upperPoint, wallLocationLine, false).CrossProduct(XYZ.BasisZ);
		XYZ leftUpperPoint = upperPoint + upperPointNormal * (wallWidth / 2.0);
		XYZ rightUpperPoint = upperPoint + upperPointNormal.Negate() * (wallWidth / 2.0);
		Line leftUpperLine = Line.CreateBound(leftUpperPoint, rightUpperPoint);
		// The opposite edge is the first edge shifted along Z and reversed, so the four lines join
		// end to start as CurveLoop.Create requires.
		Line rightUpperLine = ((Curve)leftUpperLine).CreateTransformed(Transform.CreateTranslation(XYZ.BasisZ * wallHeightDifference)).CreateReversed() as Line;
		Line leftLowerLine = Line.CreateBound(((Curve)leftUpperLine).GetEndPoint(1), ((Curve)rightUpperLine).GetEndPoint(0));
		Line rightLowerLine = Line.CreateBound(((Curve)rightUpperLine).GetEndPoint(1), ((Curve)leftUpperLine).GetEndPoint(0));
		CurveLoop curveLoop = CurveLoop.Create(new List<Curve>
		{
			(Curve)leftUpperLine,
			(Curve)leftLowerLine,
			(Curve)rightUpperLine,
			(Curve)rightLowerLine,
		});
		CurveLoop result = curveLoop;
		return result;
	}

	/// <summary>
	/// Moves the first and last bounding lines of the loop with FlattenToHeight, to z1 and z2
	/// respectively. It then rebuilds the two connecting lines so the four edges close again.
	/// </summary>
	public static CurveLoop OffsetLoopEnds(CurveLoop currentLoop,
		double z1,
		double z2)
	{
		List<Line> lines = RevitExtensions.GetBoundingLines(currentLoop);
		Line leftLine = lines.First();
		Line rightLine = lines.Last();
		leftLine = RevitExtensions.FlattenToHeight(leftLine, z1) as Line;
		rightLine = RevitExtensions.FlattenToHeight(rightLine, z2) as Line;
		Line baseLine = Line.CreateBound(((Curve)leftLine).GetEndPoint(1), ((Curve)rightLine).GetEndPoint(0));
		Line capLine = Line.CreateBound(((Curve)rightLine).GetEndPoint(1), ((Curve)leftLine).GetEndPoint(0));
		CurveLoop curveLoop = CurveLoop.Create(new List<Curve>
		{
			(Curve)leftLine,
			baseLine,
			(Curve)rightLine,
			capLine,
		});
		CurveLoop result = curveLoop;
		return result;
	}

	/// <summary>
	/// Pushes the first bounding line down by z and the last up by z, and lengthens both by z at
	/// each end. With z = 0.1, each line grows by 0.2 before the connecting lines are rebuilt.
	/// </summary>
	public static CurveLoop OffsetLoopSides(CurveLoop currentLoop,
		double z)
	{
		List<Line> lines = RevitExtensions.GetBoundingLines(currentLoop);
		Line leftLine = lines.First();
		Line rightLine = lines.Last();
		leftLine = ((Curve)leftLine).CreateTransformed(Transform.CreateTranslation(XYZ.BasisZ.Negate() * z)) as Line;
		rightLine = ((Curve)rightLine).CreateTransformed(Transform.CreateTranslation(XYZ.BasisZ * z)) as Line;
		leftLine = Line.CreateBound(((Curve)leftLine).GetEndPoint(0) + leftLine.Direction.Negate() * z, ((Curve)leftLine).GetEndPoint(1) + leftLine.Direction * z);
		rightLine = Line.CreateBound(((Curve)rightLine).GetEndPoint(0) + rightLine.Direction.Negate() * z, ((Curve)rightLine).GetEndPoint(1) + rightLine.Direction * z);
		Line baseLine = Line.CreateBound(((Curve)leftLine).GetEndPoint(1), ((Curve)rightLine).GetEndPoint(0));
		Line capLine = Line.CreateBound(((Curve)rightLine).GetEndPoint(1), ((Curve)leftLine).GetEndPoint(0));
		CurveLoop curveLoop = CurveLoop.Create(new List<Curve>
		{
			(Curve)leftLine,
			baseLine,
			(Curve)rightLine,
			capLine,
		});
		CurveLoop result = curveLoop;
		return result;
	}
}
