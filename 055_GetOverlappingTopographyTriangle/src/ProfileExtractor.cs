/*
 * Gets the closed outline loops of a host element, such as a floor or roof. It first looks for the
 * top-face boundary of the element's first solid and falls back to the sketch profile when that
 * gives no loops. Loops from the solid are redrawn as straight lines through tessellated points,
 * and points closer together than the application's short-curve tolerance are removed first.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using GetOverlappingTopographyTriangles;

internal static class ProfileExtractor
{
	/// <summary>
	/// Takes the first Sketch among the host's dependents and turns each profile CurveArray into
	/// one CurveLoop.
	/// </summary>
	public static List<CurveLoop> GetProfileLoops(HostObject host)
	{
		Sketch sketch = (from ElementId id in host.GetDependentElements(new ElementClassFilter(typeof(Sketch), false))
		select host.Document.GetElement(id) as Sketch).FirstOrDefault((Sketch s) => s != null);
		return (from CurveArray curveArray in sketch.Profile.Cast<CurveArray>()
		select CurveLoop.Create(curveArray.Cast<Curve>().ToList<Curve>())).ToList<CurveLoop>();
	}

	public static List<CurveLoop> GetSolidTopLoops(HostObject host)
	{
		Options options = new Options
		{
			ComputeReferences = true,
			IncludeNonVisibleObjects = true
		};
		GeometryElement geometryElement = host.get_Geometry(options);
		List<Solid> solids = (from GeometryObject o in geometryElement
		where o is Solid
		select o).Cast<Solid>().Where((Solid s) => s.Faces.Size != 0).ToList<Solid>();
		List<Reference> list = HostObjectUtils.GetTopFaces(host).ToList<Reference>();
		// Stable representation strings let faces reached from solid edges be matched against the
		// top-face references.
		HashSet<string> topFaceIds = new HashSet<string>(from Reference r in list
		select r.ConvertToStableRepresentation(host.Document));
		// Only the first solid that has faces is read. Edges bordering exactly one top face form
		// the outer boundary of the top.
		List<Curve> curves = solids.First<Solid>().Edges.Cast<Edge>().ToList<Edge>()
			.Select((Edge e) => ProfileExtractor.GetEdgeCurveOnSingleFace(host.Document, e, topFaceIds))
			.Where((Curve c) => c != null)
			.ToList<Curve>();
		return CurveUtilities.GetCurveLoops(curves)
			.Where((CurveLoop l) => !l.IsOpen())
			.Where((CurveLoop l) => l.GetExactLength() > 0.0)
			.Where((CurveLoop l) => l.Any<Curve>())
			.ToList<CurveLoop>();
	}

	public static Curve GetEdgeCurveOnSingleFace(Document document, Edge edge, HashSet<string> topFaceIds)
	{
		List<Face> list = (from Face h in Enumerable.Range(0, 2).Select((int h) => edge.GetFace(h))
		where h != null && h.Reference != null && topFaceIds.Contains(h.Reference.ConvertToStableRepresentation(document))
		select h).ToList<Face>();
		// An edge with two top faces, such as one inside a split top, or with no top face returns
		// null and is filtered out by the caller.
		bool flag2 = !list.Count.Equals(1);
		Curve result;
		if (flag2)
		{
			result = null;
		}
		else
		{
			result = edge.AsCurveFollowingFace(list.First<Face>());
		}
		return result;
	}

	public static List<CurveLoop> GetHostLoops(HostObject host)
	{
		List<CurveLoop> list = (from CurveLoop u in ProfileExtractor.GetSolidTopLoops(host)
		where u != null
		select u).ToList<CurveLoop>();
		bool flag = !CollectionHelper.HasItems(list);
		List<CurveLoop> result;
		if (flag)
		{
			result = ProfileExtractor.GetProfileLoops(host);
		}
		else
		{
			List<CurveLoop> list2 = new List<CurveLoop>();
			foreach (CurveLoop loop in list)
			{
				// The loop is rebuilt from tessellated points, so arcs become chords.
				List<XYZ> points = MeshGeometryExtensions.DistinctRoundedSorted(loop.SelectMany((Curve c) => c.Tessellate()), 9).ToList<XYZ>();
				int num = 0;
				while (num < points.Count)
				{
					int next = num.Equals(points.Count - 1) ? 0 : (num + 1);
					double distance = points[num].DistanceTo(points[next]);
					// When a neighbour is too close, num does not advance, so the same point is
					// checked against its new neighbour. The last point is compared with the
					// first, and a single remaining point is removed against itself.
					bool flag2 = distance >= host.Document.Application.ShortCurveTolerance;
					if (flag2)
					{
						num++;
					}
					else
					{
						points.RemoveAt(next);
					}
				}
				CurveLoop curveLoop = new CurveLoop();
				for (int i = 0; i < points.Count; i++)
				{
					int j = i.Equals(points.Count - 1) ? 0 : (i + 1);
					// Segments that cannot be built are skipped, and any loop left open by a skip
					// is filtered out below.
					try
					{
						curveLoop.Append(Line.CreateBound(points[i], points[j]));
					}
					catch
					{
					}
				}
				bool flag3 = curveLoop.Any<Curve>();
				if (flag3)
				{
					list2.Add(curveLoop);
				}
			}
			result = (from l in list2
			where !l.IsOpen()
			select l).ToList<CurveLoop>();
		}
		return result;
	}
}
