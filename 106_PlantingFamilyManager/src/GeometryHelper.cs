/*
 * Packs touching circles in the plane. Each circle is a Vector3D whose X and Y are its centre, Z
 * its radius and Length its distance from the origin. BuildTriangle seeds a LinkedRing with three
 * mutually tangent circles, shifted so the origin sits in the gap between them. TraceBoundary then
 * loops: PlaceNextCircle puts a circle tangent to a node and its predecessor, FindOverlap looks
 * for ring circles it cuts into, and TrimRing drops nodes up to the chosen one, repeating while a
 * trim happened. The ring passed in is changed in place.
 */
namespace PlantingFamilyManager; // the tool's own global classes: other parts hold global classes of the same names
using System;
using System.Collections.Generic;
using System.Linq;
using PlantingFamilyManager.Common;

internal static partial class GeometryHelper
{
/// <summary>
/// Planar only, because Z holds a radius, not a coordinate.
/// </summary>
private static double Distance(Vector3D x, Vector3D y)
{
	double a = x.X - y.X;
	double a2 = x.Y - y.Y;
	return Math.Sqrt(a * a + a2 * a2);
}

private static double Magnitude(Vector3D _xy)
{
	return Math.Sqrt(_xy.X * _xy.X + _xy.Y * _xy.Y);
}

/// <summary>
/// Gives both centres for a radius-r circle touching the two given circles, one on each side of the
/// line joining them. The law of cosines on sides d, r1 + r and r2 + r gives the angle at the first
/// centre, which is added to and subtracted from the line's bearing. Example: unit circles at (0,0)
/// and (2,0) with r = 1 give a cosine of 0.5, so 60°, and centres (1, ±1.732).
/// </summary>
private static (Vector3D, Vector3D) FindTouchingCenters(Vector3D _xy1, Vector3D _xy2, double r)
{
	double dx = _xy2.X - _xy1.X;
	double dy = _xy2.Y - _xy1.Y;
	double num = Math.Atan2(dy, dx);
	double num2 = Distance(_xy1, _xy2);
	double num3 = _xy1.Z + r;
	double otherRadius = _xy2.Z + r;
	double num4 = (num2 * num2 + num3 * num3 - otherRadius * otherRadius) / (2.0 * num3 * num2);
	// Rounding, or circles too far apart to both be touched, can push the cosine past ±1, and
	// clamping keeps Acos from returning NaN.
	num4 = num4.Clamp(-1.0, 1.0);
	double num5 = Math.Acos(num4);
	double x = _xy1.X + num3 * Math.Cos(num + num5);
	double y = _xy1.Y + num3 * Math.Sin(num + num5);
	double x2 = _xy1.X + num3 * Math.Cos(num - num5);
	double y2 = _xy1.Y + num3 * Math.Sin(num - num5);
	Vector3D first = new Vector3D(x, y, r, double.NaN);
	Vector3D second = new Vector3D(x2, y2, r, double.NaN);
	first.Length = Magnitude(first);
	second.Length = Magnitude(second);
	return (first, second);
}

internal static (List<Vector3D>, LinkedNode<Vector3D>, LinkedRing<Vector3D>) BuildTriangle(double aLength, double bLength, double cLength)
{
	List<Vector3D> list = new List<Vector3D>
	{
		new Vector3D(0.0, 0.0, aLength, double.NaN),
		new Vector3D(aLength + bLength, 0.0, bLength, double.NaN)
	};
	var (a1, a2) = FindTouchingCenters(list[0], list[1], cLength);
	// The mirror solution below the x-axis is kept, which fixes the triangle's orientation.
	list.Add((a1.Y < 0.0) ? a1 : a2);
	double num = aLength + bLength;
	double num2 = aLength + cLength;
	double num3 = bLength + cLength;
	double num4 = (num + num2 + num3) / 2.0;
	double num5 = Math.Sqrt(Math.Max(0.0, num4 * (num4 - num) * (num4 - num2) * (num4 - num3)));
	// Each vertex is weighted by its opposite side plus area/(s − side), the inner Soddy centre,
	// so the origin lands where a circle fits touching all three. With a = b = c = 1: all sides
	// are 2, s = 3 and the area is 1.732. The weights are then equal and the centre is (1,
	// −0.577).
	double num6 = num + num5 / (num4 - num);
	double num7 = num2 + num5 / (num4 - num2);
	double num8 = num3 + num5 / (num4 - num3);
	double num9 = num6 + num7 + num8;
	num6 /= num9;
	num7 /= num9;
	num8 /= num9;
	double centerX = num6 * list[2].X + num7 * list[1].X + num8 * list[0].X;
	double centerY = num6 * list[2].Y + num7 * list[1].Y + num8 * list[0].Y;
	foreach (Vector3D item in list)
	{
		item.X -= centerX;
		item.Y -= centerY;
		item.RecalculateLength();
	}
	LinkedRing<Vector3D> ring = new LinkedRing<Vector3D>();
	foreach (Vector3D item2 in list)
	{
		ring.Add(item2);
	}
	return (list, ring.Enumerate().OrderBy(OrderKeyCache.Instance.GetNodeCost).First(), ring);
}

private static Vector3D PlaceNextCircle(LinkedNode<Vector3D> pos, double cLength)
{
	LinkedNode<Vector3D> previous = pos.Previous;
	var (item, item2) = FindTouchingCenters(pos.Value, previous.Value, cLength);
	// The sign of the cross product (candidate − pos) × (previous − pos) picks the candidate on a
	// fixed side of the pos–previous edge, so each placement turns the same way.
	double value = (item.X - pos.Value.X) * (previous.Value.Y - pos.Value.Y) - (item.Y - pos.Value.Y) * (previous.Value.X - pos.Value.X);
	return (value < 0.0) ? item : item2;
}

private static (LinkedNode<Vector3D>, int) FindOverlap(Vector3D newXY, LinkedNode<Vector3D> curPos, LinkedRing<Vector3D> ring)
{
	SearchContext context = new SearchContext();
	context.origin = curPos;
	context.graph = ring;
	List<LinkedNode<Vector3D>> list = new List<LinkedNode<Vector3D>>();
	foreach (LinkedNode<Vector3D> item in context.graph.Enumerate())
	{
		double num = Distance(newXY, item.Value) - (newXY.Z + item.Value.Z);
		// Circles that only touch do not count, because the gap must be below −1e-8. With no
		// overlaps, (null, 0) makes TrimRing stop the trace.
		if (num < -1E-08)
		{
			list.Add(item);
		}
	}
	if (list.Count == 0)
	{
		return (null, 0);
	}
	context.totalWeight = context.graph.Enumerate().Sum(OrderKeyCache.Instance.GetNodeLength);
	List<(LinkedNode<Vector3D>, (double, double))> candidates = list.Select(context.EvaluateCandidate).ToList();
	(LinkedNode<Vector3D>, (double, double)) best = candidates.OrderBy(OrderKeyCache.Instance.GetCandidateCost).First();
	int direction = ((best.Item2.Item1 < best.Item2.Item2) ? (-1) : 1);
	return (best.Item1, direction);
}

private static void RemoveBackward(LinkedNode<Vector3D> back, LinkedNode<Vector3D> stopAt, LinkedRing<Vector3D> ring)
{
	// Removes the nodes strictly between stopAt and back, walking backwards. It stops early once
	// fewer than two nodes remain.
	LinkedNode<Vector3D> node = back.Previous;
	while (node != stopAt)
	{
		LinkedNode<Vector3D> item = node;
		node = node.Previous;
		ring.Remove(item);
		if (ring.Count() < 2)
		{
			break;
		}
	}
}

private static void RemoveForward(LinkedNode<Vector3D> fwd, LinkedNode<Vector3D> stopAt, LinkedRing<Vector3D> ring)
{
	LinkedNode<Vector3D> node = fwd.Next;
	while (node != stopAt)
	{
		LinkedNode<Vector3D> item = node;
		node = node.Next;
		ring.Remove(item);
		if (ring.Count() < 2)
		{
			break;
		}
	}
}

private static (LinkedNode<Vector3D>, bool) TrimRing(LinkedNode<Vector3D> best, LinkedNode<Vector3D> curPos, LinkedRing<Vector3D> ring, int left)
{
	if (left == 0 || best == null)
	{
		return (curPos, false);
	}
	if (!ring.Contains(curPos))
	{
		curPos = ring.Head() ?? throw new Exception(StringLookup.Get(726337101));
	}
	if (!ring.Contains(best))
	{
		return (curPos, false);
	}
	// For −1, removal starts at curPos itself (curPos.Previous.Next) and runs forward to best,
	// which becomes current. Otherwise the nodes between best and curPos are removed behind it and
	// curPos stays.
	if (left == -1)
	{
		RemoveForward(curPos.Previous, best, ring);
		if (!ring.Contains(best))
		{
			return (curPos, false);
		}
		curPos = best;
	}
	else
	{
		RemoveBackward(curPos, best, ring);
		if (!ring.Contains(curPos))
		{
			throw new Exception(StringLookup.Get(726337192));
		}
	}
	if (ring.Count() == 0)
	{
		throw new Exception(StringLookup.Get(726337171));
	}
	return (curPos, true);
}

internal static (LinkedNode<Vector3D>, Vector3D) TraceBoundary(LinkedNode<Vector3D> curPos, double cLength, LinkedRing<Vector3D> ring)
{
	bool flag = true;
	Vector3D item = null;
	int num = 0;
	while (flag)
	{
		// Caps the trace at 5000 placements, so a ring that never settles raises an exception
		// instead of hanging.
		if (++num > 5000)
		{
			throw new Exception(StringLookup.Get(726337275));
		}
		item = PlaceNextCircle(curPos, cLength);
		var (curPos2, n) = FindOverlap(item, curPos, ring);
		var (item2, flag2) = TrimRing(curPos2, curPos, ring, n);
		curPos = item2;
		flag = flag2;
	}
	return (curPos, item);
}

[Serializable]
private sealed partial class OrderKeyCache
{
	public static readonly OrderKeyCache Instance = new OrderKeyCache();
}

private sealed partial class SearchContext
{
	public LinkedNode<Vector3D> origin;

	public LinkedRing<Vector3D> graph;

	public double totalWeight;
}
}
