/*
 * Reads the join state at one end of a wall's location curve: the join type there and the other
 * walls joined at that end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

internal sealed class WallJoinInfo
{
	public int JoinIndex;

	public JoinType WallJoinType;

	public List<Wall> JoinedWalls;

	/// <summary>
	/// An empty slot: no join read yet.
	/// </summary>
	public WallJoinInfo()
	{
		JoinIndex = -1;
		WallJoinType = (JoinType)(-1);
		JoinedWalls = new List<Wall>();
	}

	/// <summary>
	/// The wall's Location must be a LocationCurve, and index is passed to its join accessors as
	/// the curve end.
	/// </summary>
	public WallJoinInfo(Wall wall, int index)
	{
		JoinIndex = -1;
		WallJoinType = (JoinType)(-1);
		JoinedWalls = new List<Wall>();
		JoinIndex = index;
		WallJoinType = (wall.Location as LocationCurve).get_JoinType(index);
		// Cast throws if an element at the join is not a Wall; nulls pass the cast and are
		// removed, and then the wall itself is excluded by id.
		JoinedWalls = Enumerable.ToList(Enumerable.Where(Enumerable.Where(Enumerable.Cast<Wall>((IEnumerable)(wall.Location as LocationCurve).get_ElementsAtJoin(index)), (Func<Wall, bool>)((Wall joined) => joined != null)), (Func<Wall, bool>)((Wall joined) => joined.Id.IntegerValue != wall.Id.IntegerValue)));
	}
}
