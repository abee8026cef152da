/*
 * The constructor copies each source item through CopySegment, then joins DescribeSegment of each
 * copy with a separator from ResourceLookup. An empty source yields an empty list and an empty
 * summary, since string.Join returns an empty string for no items.
 */
using System.Collections.Generic;
using System.Linq;

internal sealed partial class SegmentListSummary
{
	public List<CurveSequenceData> segments = new List<CurveSequenceData>();

	public string summaryText = string.Empty;

	public SegmentListSummary(IList<CurveSequenceData> source)
	{
		segments = source.Select(CopySegment).ToList();
		summaryText = string.Join(ResourceLookup.GetString(-1351942402), segments.Select(DescribeSegment));
	}
}
