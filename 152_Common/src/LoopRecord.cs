/*
 * Data holder pairing a curve loop with origin, source face, orientation and offset lengths.
 */
using Autodesk.Revit.DB;

internal sealed class LoopRecord
{
    public XYZ Origin;
    public Face SourceFace;
    public CurveLoop Loop;
    public int Orientation = 0;
    public double ExtraOffset = 0;
    public double StartLength = 0;
    public double EndLength = 0;
}
