/*
 * Orders a selection of walls into a single chain by following their joins, and leaves the result
 * in GroupedWalls or an explanation in StatusMessage. The constructor rejects any selection where
 * a wall end joins more than one selected wall. It then picks a wall at an open end of the chain
 * as the start and walks the joins depth-first with CollectChain. If the walk does not reach every
 * selected wall, GroupedWalls stays empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
internal sealed class WallGrouper2
{
	public List<Wall> GroupedWalls = new List<Wall>();
	private List<WallInfo> orderedInfos = new List<WallInfo>();
	private List<Wall> selectedWalls = new List<Wall>();
	public string StatusMessage = string.Empty;
	public WallGrouper2(List<Wall> walls)
	{
		// When HasItems reports no walls, both GroupedWalls and StatusMessage stay empty.
		if (!walls.HasItems<Wall>())
		{
			return;
		}
		selectedWalls = walls;
		List<WallInfo> infos = selectedWalls.Select((Wall wall) => new WallInfo(wall)).ToList();
		bool hasBranch = false;
		foreach (WallInfo info in infos)
		{
			if (hasBranch)
			{
				break;
			}
			foreach (WallJoinInfo end in info.Ends)
			{
				int selectedCount = 0;
				foreach (Wall connected in end.ConnectedWalls)
				{
					if (selectedWalls.Any((Wall wall) => wall.Id.Equals(connected.Id)))
					{
						selectedCount++;
					}
				}
				// Two selected walls meeting at one end form a branch, which a single chain cannot
				// order.
				if (selectedCount > 1)
				{
					hasBranch = true;
					break;
				}
			}
		}
		if (hasBranch)
		{
			StatusMessage = TranslatorLoader.Translate(StringDecoder.Decode(117544917));
			return;
		}
		WallInfo start = null;
		foreach (WallInfo info in infos)
		{
			if (start != null)
			{
				break;
			}
			// A start is a wall with an end that has no join list, no joined walls, or joins only
			// to unselected walls; for walls A, B and C in a line, A qualifies. A closed loop has
			// no such wall, so the first wall is used.
			if (info.Ends.Where((WallJoinInfo end) => end.ConnectedWalls == null).Any())
			{
				start = info;
				break;
			}
			foreach (WallJoinInfo end in info.Ends)
			{
				if (!end.ConnectedWalls.HasItems<Wall>())
				{
					start = info;
					break;
				}
				bool joinsSelection = false;
				foreach (Wall connected in end.ConnectedWalls)
				{
					if (infos.Any((WallInfo other) => other.Wall.Id.Equals(connected.Id)))
					{
						joinsSelection = true;
						break;
					}
				}
				if (!joinsSelection)
				{
					start = info;
					break;
				}
			}
		}
		if (start == null)
		{
			start = infos.First();
		}
		CollectChain(start);
		// The counts differ when the selection splits into unjoined pieces or lists a wall twice,
		// because each wall id is ordered only once.
		if (!orderedInfos.Count.Equals(walls.Count))
		{
			StatusMessage = TranslatorLoader.Translate(StringDecoder.Decode(117544718));
		}
		else
		{
			GroupedWalls = orderedInfos.Select((WallInfo info) => info.Wall).ToList();
		}
	}
	/// <summary>
	/// Adds the wall, then recurses into each selected wall joined at its ends that is not yet
	/// ordered, so the order follows the joins outward from the start.
	/// </summary>
	private void CollectChain(WallInfo info)
	{
		orderedInfos.Add(info);
		List<WallJoinInfo> ends = info.Ends.Where((WallJoinInfo end) => end.ConnectedWalls != null).ToList();
		ends = ends.Where((WallJoinInfo end) => end.ConnectedWalls.HasItems<Wall>()).ToList();
		List<WallJoinInfo> joinedEnds = new List<WallJoinInfo>();
		foreach (WallJoinInfo end in ends)
		{
			foreach (Wall candidate in end.ConnectedWalls)
			{
				if (selectedWalls.Any((Wall wall) => wall.Id.Equals(candidate.Id)))
				{
					joinedEnds.Add(end);
					break;
				}
			}
		}
		ends = joinedEnds;
		foreach (WallJoinInfo end in ends)
		{
			foreach (Wall target in end.ConnectedWalls)
			{
				if (selectedWalls.Any((Wall wall) => wall.Id.Equals(target.Id)))
				{
					if (!orderedInfos.Any((WallInfo existing) => existing.Wall.Id.Equals(target.Id)))
					{
						CollectChain(new WallInfo(target));
					}
				}
			}
		}
	}
}
