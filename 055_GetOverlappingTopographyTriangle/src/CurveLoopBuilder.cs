/*
 * Groups curves and topography edges into Revit CurveLoops and rebuilds or offsets existing loops.
 * The edge overload chains edges end-to-start into closed runs, merges any edge too short to
 * become a line with the edges after it, and keeps only the runs that CurveLoop.Create accepts.
 * RebuildLoopsFromVertices redraws each loop through its start vertices and skips vertices that
 * would give a line too short to draw.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using GetOverlappingTopographyTriangles;

internal static partial class CurveLoopBuilder
{
	internal static List<CurveLoop> BuildLoopsFromCurves(List<Curve> curves)
	{
		List<CurveLoop> loops = new List<CurveLoop>();
		bool hasCurves = curves.Count > 0;
		List<CurveLoop> result;
		if (hasCurves)
		{
			foreach (Curve curve in curves)
			{
				CurveLoop owner = null;
				bool flag = loops.Count > 0;
				if (flag)
				{
					foreach (CurveLoop loop in loops)
					{
						bool flag2 = loop.FirstOrDefault((Curve c) => c == curve) != null;
						if (flag2)
						{
							owner = loop;
							break;
						}
					}
				}
				bool flag3 = owner == null;
				if (flag3)
				{
					CurveLoop curveLoop = new CurveLoop();
					curveLoop.Append(curve);
					loops.Add(curveLoop);
				}
				else
				{
					owner.Append(curve);
				}
			}
		}
		result = loops;
		return result;
	}

	/// <summary>
	/// Removes items from the caller's list while chaining, so the list is empty afterwards. First
	/// throws when every edge is null.
	/// </summary>
	internal static List<CurveLoop> BuildLoopsFromCurves(List<TopographyEdge> edges)
	{
		List<List<TopographyEdge>> list = new List<List<TopographyEdge>>();
		List<TopographyEdge> list2 = new List<TopographyEdge>();
		TopographyEdge current = edges.First((TopographyEdge g) => g != null);
		list2.Add(current);
		for (;;)
		{
			edges.Remove(current);
			// The next edge in a chain is the one whose first point matches the current edge's
			// second point. When there is no match, the chain closes and the next chain starts
			// from whatever edge remains first.
			TopographyEdge next = edges.FirstOrDefault((TopographyEdge g) => g.firstPoint.IsAlmostEqualTo(current.secondPoint));
			bool flag = next != null;
			if (flag)
			{
				current = next;
			}
			else
			{
				list.Add(list2);
				bool flag2 = edges.Count.Equals(0);
				if (flag2)
				{
					break;
				}
				current = edges.First<TopographyEdge>();
				list2 = new List<TopographyEdge>();
			}
			list2.Add(current);
		}
		List<List<Curve>> list3 = new List<List<Curve>>();
		foreach (List<TopographyEdge> list4 in list)
		{
			List<Curve> list5 = new List<Curve>();
			int num = 0;
			while (num != list4.Count)
			{
				try
				{
					Line line = Line.CreateBound(list4[num].firstPoint, list4[num].secondPoint);
					list5.Add(line);
					num++;
				}
				catch
				{
					// The edge is too short for Line.CreateBound, so its end index and end point
					// are taken from the edge num2 steps later, wrapping to index 0. Example: in a
					// four-edge chain where edge 1 fails, edge 1 takes edge 2's end; if that line
					// builds, num jumps to 3.
					int num2 = 1;
					for (;;)
					{
						int num3 = num + num2;
						bool flag3 = num3 > list4.Count - 1;
						if (flag3)
						{
							num3 = 0;
						}
						TopographyEdge edge = list4[num];
						edge.secondIndex = list4[num3].secondIndex;
						edge.secondPoint = list4[num3].secondPoint;
						try
						{
							Line line2 = Line.CreateBound(edge.firstPoint, edge.secondPoint);
							list5.Add(line2);
							num = num3 + 1;
							break;
						}
						catch
						{
							num2++;
						}
					}
				}
			}
			list3.Add(list5);
		}
		List<CurveLoop> list6 = new List<CurveLoop>();
		foreach (List<Curve> list7 in list3)
		{
			// Chains that CurveLoop.Create rejects, such as open or non-planar runs, are dropped
			// without error.
			try
			{
				CurveLoop item = CurveLoop.Create(list7);
				list6.Add(item);
			}
			catch
			{
			}
		}
		return list6;
	}

	/// <summary>
	/// Uses each curve's start point as a vertex and joins vertex i to the next vertex that gives a
	/// drawable line. Example: with vertices A, B, C, D and C on top of B, B→C fails, num becomes
	/// 1, and B→D is drawn. The result is A→B, B→D, D→A.
	/// </summary>
	internal static List<CurveLoop> RebuildLoopsFromVertices(List<CurveLoop> loops)
	{
		List<CurveLoop> list = new List<CurveLoop>();
		foreach (CurveLoop curveLoop in loops)
		{
			XYZ[] array = (from XYZ g in curveLoop.ToList<Curve>().Select((Curve h) => h.GetEndPoint(0)).ToList<XYZ>()
			select g).ToList<XYZ>().ToArray<XYZ>();
			List<Curve> list2 = new List<Curve>();
			int num = 0;
			int i = 0;
			for (;;)
			{
				// num counts the vertices skipped after i; it is reset once a line is drawn.
				int num2 = i + 1 + num;
				bool flag = num2.Equals(array.Length);
				if (flag)
				{
					num2 = 0;
				}
				try
				{
					Curve curve = Line.CreateBound(array[i], array[num2]);
					list2.Add(curve);
					num = 0;
					i = num2;
					bool flag2 = i.Equals(0);
					if (flag2)
					{
						break;
					}
				}
				catch
				{
					// A closing line too short to draw means vertex i lies on vertex 0: the line
					// that reached it is drawn to vertex 0 instead, and the loop ends.
					if (num2 == 0)
					{
						if (list2.Count > 0)
						{
							list2[list2.Count - 1] = Line.CreateBound(list2[list2.Count - 1].GetEndPoint(0), array[0]);
						}
						break;
					}
					num++;
				}
			}
			CurveLoop curveLoop2 = new CurveLoop();
			foreach (Curve curve2 in list2)
			{
				curveLoop2.Append(curve2);
			}
			list.Add(curveLoop2);
		}
		return list;
	}

	/// <summary>
	/// Builds one offset loop for each input loop, in the same order; a failure from
	/// CreateViaOffset is not caught.
	/// </summary>
	internal static List<CurveLoop> OffsetLoops(List<CurveLoop> loops, double offset, XYZ normal)
	{
		List<CurveLoop> list = new List<CurveLoop>();
		foreach (CurveLoop curveLoop in loops)
		{
			CurveLoop curveLoop2 = CurveLoop.CreateViaOffset(curveLoop, offset, normal);
			list.Add(curveLoop2);
		}
		return list;
	}
}
