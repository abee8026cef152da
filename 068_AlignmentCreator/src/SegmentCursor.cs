/*
 * Cursor over a range of a shared TriangleCandidate list; start and end stay fixed, and current
 * begins at start.
 */
using System.Collections.Generic;

internal struct SegmentCursor
{
    private readonly List<TriangleCandidate> candidates;
    private readonly int start;
    private readonly int end;
    private int current;

    public SegmentCursor(List<TriangleCandidate> candidates, int start, int end)
    {
        this.candidates = candidates;
        this.end = end;
        current = this.start = start;
    }
}
