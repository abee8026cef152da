/*
 * Builds Revit line geometry from boxes and rectangles. BoundingBox widens its two corners by ten
 * times a margin and turns them into the twelve edges of a box. It then flattens each edge onto
 * the XY plane of a given transform and drops any edge shorter than a fixed minimum length.
 * RectangleProfile maps two points into a transform's local frame and builds a closed four-line
 * rectangle around them, widened by an optional offset. It maps that rectangle back and can round
 * its corners through LineFilletCalculator. Failures inside RectangleProfile give an empty list or
 * the unrounded lines instead of an exception.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed partial class BoundingBox
{
	/// <summary>
	/// The box between two corners; the view's scale comes from the drawer's container.
	/// </summary>
	public BoundingBox(XYZ minPoint, XYZ maxPoint)
	{
		this.minPoint = minPoint;
		this.maxPoint = maxPoint;
		// The mapper is resolved at construction, so a box made by Translate gets whatever mapper
		// the locator returns at that moment.
		this.pointMapper = ServiceLocator.Get<IPointMapper>();
	}

	private readonly IPointMapper pointMapper;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private readonly XYZ minPoint;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private readonly XYZ maxPoint;

	public XYZ GetMinPoint()
	{
		return minPoint;
	}

	public XYZ GetMaxPoint()
	{
		return maxPoint;
	}

	private IList<Line> CreateEdgeLines(double margin)
	{
		// Each side grows by ten times the margin. A margin of 0.1 moves every face out by 1.0, so
		// a box from (0,0,0) to (2,2,2) gives edges spanning (-1,-1,-1) to (3,3,3). A negative
		// margin shrinks the box instead.
		double minX = GetMinPoint().X - 10.0 * margin;
		double minY = GetMinPoint().Y - 10.0 * margin;
		double minZ = GetMinPoint().Z - 10.0 * margin;
		double maxX = GetMaxPoint().X + 10.0 * margin;
		double maxY = GetMaxPoint().Y + 10.0 * margin;
		double maxZ = GetMaxPoint().Z + 10.0 * margin;
		// The list holds four bottom edges, four top edges, then four verticals. CreateLine
		// returns null for an edge below the minimum length, and those are filtered out. A flat
		// box with zero margin therefore yields its four outline edges twice and no verticals.
		IList<Line> lines = (from line in new List<Line>
		{
			CreateLine(new XYZ(minX, minY, minZ), new XYZ(maxX, minY, minZ)),
			CreateLine(new XYZ(maxX, minY, minZ), new XYZ(maxX, maxY, minZ)),
			CreateLine(new XYZ(maxX, maxY, minZ), new XYZ(minX, maxY, minZ)),
			CreateLine(new XYZ(minX, maxY, minZ), new XYZ(minX, minY, minZ)),
			CreateLine(new XYZ(minX, minY, maxZ), new XYZ(maxX, minY, maxZ)),
			CreateLine(new XYZ(maxX, minY, maxZ), new XYZ(maxX, maxY, maxZ)),
			CreateLine(new XYZ(maxX, maxY, maxZ), new XYZ(minX, maxY, maxZ)),
			CreateLine(new XYZ(minX, maxY, maxZ), new XYZ(minX, minY, maxZ)),
			CreateLine(new XYZ(minX, minY, minZ), new XYZ(minX, minY, maxZ)),
			CreateLine(new XYZ(maxX, minY, minZ), new XYZ(maxX, minY, maxZ)),
			CreateLine(new XYZ(maxX, maxY, minZ), new XYZ(maxX, maxY, maxZ)),
			CreateLine(new XYZ(minX, maxY, minZ), new XYZ(minX, maxY, maxZ))
		}
		where line != null
		select line).ToList();
		return lines;
	}

	private Line CreateLine(XYZ start, XYZ end)
	{
		bool tooShort = start.DistanceTo(end) < 0.0032808398950131233;
		Line line;
		if (tooShort)
		{
			line = null;
		}
		else
		{
			line = Line.CreateBound(start, end);
		}
		return line;
	}

	public BoundingBox Translate(XYZ offset)
	{
		BoundingBox moved = new BoundingBox(GetMinPoint() + offset, GetMaxPoint() + offset);
		return moved;
	}

	public IList<Autodesk.Revit.DB.Curve> GetTransformedCurves(double margin, Transform transform)
	{
		// A null transform falls back to identity, so the edges are flattened onto the world plane
		// Z = 0.
		if (transform == null)
		{
			transform = Transform.Identity;
		}
		Transform offsetTransform = pointMapper.GetViewTransform();
		// OfType<Line> discards the nulls ProjectLine returns for collapsed edges. Edges along the
		// transform's Z axis always collapse to a point and drop out.
		IList<Autodesk.Revit.DB.Curve> curves = (from line in CreateEdgeLines(margin).Select((Line edge) => ProjectLine(edge, transform)).OfType<Line>()
		select (Autodesk.Revit.DB.Curve)line into curve
		where curve != null
		select curve).ToList();
		return curves;
	}

	private Autodesk.Revit.DB.Curve ProjectLine(Line line, Transform transform)
	{
		XYZ start = ProjectPoint(transform, ((Autodesk.Revit.DB.Curve)line).GetEndPoint(0));
		XYZ end = ProjectPoint(transform, ((Autodesk.Revit.DB.Curve)line).GetEndPoint(1));
		bool tooShort = start.DistanceTo(end) < 0.0032808398950131233;
		Autodesk.Revit.DB.Curve curve;
		if (tooShort)
		{
			curve = null;
		}
		else
		{
			curve = Line.CreateBound(start, end);
		}
		return curve;
	}

	private XYZ ProjectPoint(Transform transform, XYZ point)
	{
		// The point moves into the transform's local frame, its local Z is zeroed, and it is
		// mapped back. This drops it along the transform's Z axis onto the plane through the
		// transform's origin.
		XYZ local = transform.Inverse.OfPoint(point);
		XYZ flattened = new XYZ(local.X, local.Y, 0.0);
		XYZ projected = transform.OfPoint(flattened);
		return projected;
	}
}
internal sealed class RectangleProfile
{
	private readonly XYZ firstPoint;

	private readonly XYZ secondPoint;

	private readonly Transform transform;

	private readonly double? offset;

	private readonly double? filletRadius;

	public RectangleProfile(XYZ firstPoint, XYZ secondPoint, Transform transform, double? offset, double? filletRadius)
	{
		this.firstPoint = firstPoint;
		this.secondPoint = secondPoint;
		this.transform = transform;
		this.offset = offset;
		this.filletRadius = filletRadius;
	}

	public IList<Autodesk.Revit.DB.Curve> CreateCurves()
	{
		IList<Autodesk.Revit.DB.Curve> result;
		try
		{
			// A missing offset counts as zero. The rectangle is built in the local frame and the
			// inputs' local Z is dropped. For example, local points (0,0) and (2,1) with offset
			// 0.5 give X from -0.5 to 2.5 and Y from -0.5 to 1.5.
			double margin = offset.GetValueOrDefault();
			List<XYZ> list = (from point in new XYZ[2] { firstPoint, secondPoint }
				select transform.Inverse.OfPoint(point)).ToList();
			double num = list.Min((XYZ point) => point.X) - margin;
			double num2 = list.Max((XYZ point) => point.X) + margin;
			double num3 = list.Min((XYZ point) => point.Y) - margin;
			double num4 = list.Max((XYZ point) => point.Y) + margin;
			List<Line> list2;
			// A rectangle narrower or shorter than the fixed minimum returns no curves. This also
			// covers a negative offset large enough to invert a side.
			if (num2 - num < 0.0032808398950131233)
			{
				result = new List<Autodesk.Revit.DB.Curve>();
			}
			else if (num4 - num3 < 0.0032808398950131233)
			{
				result = new List<Autodesk.Revit.DB.Curve>();
			}
			else
			{
				List<XYZ> corners = (from point in new List<XYZ>
				{
					new XYZ(num, num3, 0.0),
					new XYZ(num2, num3, 0.0),
					new XYZ(num2, num4, 0.0),
					new XYZ(num, num4, 0.0)
				}
				select transform.OfPoint(point)).ToList();
				// Each corner joins the next and the last wraps to the first, giving a closed loop
				// in corner order.
				list2 = corners.Select((XYZ point, int index) => Line.CreateBound(point, corners[(index + 1) % corners.Count])).ToList();
				if (!filletRadius.HasValue)
				{
					IList<Autodesk.Revit.DB.Curve> list3 = list2.Cast<Autodesk.Revit.DB.Curve>().ToList();
					return list3;
				}
				return ApplyFillets(list2);
			}
		}
		catch
		{
			result = new List<Autodesk.Revit.DB.Curve>();
		}
		return result;
	}

	private IList<Autodesk.Revit.DB.Curve> ApplyFillets(IList<Line> lines)
	{
		List<Line> list = lines.ToList();
		IList<Autodesk.Revit.DB.Curve> result;
		try
		{
			List<Autodesk.Revit.DB.Curve> fillets = new List<Autodesk.Revit.DB.Curve>();
			// The pairs run 0-1, 1-2, 2-3 and 3-0. Each pair's trimmed lines are written back, so
			// later pairs work on lines already shortened at their other end.
			for (int i = 0; i < list.Count; i++)
			{
				Line first = list[i];
				int index = i == list.Count - 1 ? 0 : i + 1;
				Line second = list[index];
				(Line, Line, Autodesk.Revit.DB.Curve) tuple = ComputeFillet(first, second, filletRadius.Value);
				list[i] = tuple.Item1;
				list[index] = tuple.Item2;
				fillets.Add(tuple.Item3);
			}
			// The output lists the trimmed lines first, then the fillet curves in pair order, not
			// interleaved.
			result = list.Cast<Autodesk.Revit.DB.Curve>().Concat(fillets).ToList();
		}
		catch
		{
			// Any failure returns the original, untrimmed lines, so no half-filleted loop is
			// returned.
			result = lines.Cast<Autodesk.Revit.DB.Curve>().ToList();
		}
		return result;
	}

	private (Line, Line, Autodesk.Revit.DB.Curve) ComputeFillet(Line first, Line second, double radius)
	{
		return LineFilletCalculator.ComputeFillet(first, second, radius);
	}
}
