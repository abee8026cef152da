/*
 * Holds a segment's two endpoints, its kind and its length rounded to nine decimals. Reversed
 * swaps the endpoints on the instance it is given and returns that same object.
 */
using Autodesk.Revit.DB;
using System;

internal sealed class DirectedSegment
{
    public XYZ Start;
    public XYZ End;
    public double Length = 0;
    public SegmentKind Kind = SegmentKind.Line;

    public DirectedSegment(XYZ start, XYZ end, SegmentKind kind = SegmentKind.Line)
    {
        Start = start;
        End = end;
        Kind = kind;
        Length = Math.Round(start.DistanceTo(end), 9);
    }

    public static DirectedSegment Reversed(DirectedSegment segment)
    {
        XYZ start = segment.Start;
        segment.Start = segment.End;
        segment.End = start;
        return segment;
    }
}
