/*
 * Pairs an index, starting at -1, with a list of SegmentListSummary entries.
 */
using System.Collections.Generic;

internal sealed class CurveStyleInfo
{
	public int index = -1;

	public List<SegmentListSummary> entries = new List<SegmentListSummary>();
}
