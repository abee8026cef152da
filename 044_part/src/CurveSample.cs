/*
 * Groups an anchor point, a curve and two zero-initialised sample counters.
 */
using Autodesk.Revit.DB;
using System;

internal sealed class CurveSample
{
    public XYZ Anchor;
    public Curve Span;
    public int SampleIndex = 0;
    public int SampleCount = 0;
}
