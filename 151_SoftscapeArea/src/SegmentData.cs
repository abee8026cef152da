namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System;
using Autodesk.Revit.DB;

/// <summary>
/// Plain field bag describing one segment.
/// </summary>
internal class SegmentData
{
    public XYZ StartPoint;
    public XYZ EndPoint;
    public Guid UniqueId;
    public int Index;
    public ElementId TargetId;
    public double Thickness;
    public double Spacing;
    public LoopNode Profile;
}
