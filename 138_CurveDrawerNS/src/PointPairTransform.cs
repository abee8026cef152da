/*
 * Keeps two reference points, an optional Transform and an optional rotation angle, for
 * transforming geometry by a pair of points.
 */
using Autodesk.Revit.DB;

internal sealed class PointPairTransform
{
    private readonly XYZ _startMirrorPt;
    private readonly XYZ _endMirrorPt;
    private readonly Transform _providedTrans;
    private readonly double? _rotationAngle;
    private readonly XYZ _centerPt;

    public PointPairTransform(XYZ startRef, XYZ endRef, Transform providedTrans, double? rotationAngle)
    {
        _startMirrorPt = startRef;
        _endMirrorPt = endRef;
        _providedTrans = providedTrans;
        // A null angle means no rotation value was given, and the constructor stores it unchanged.
        _rotationAngle = rotationAngle;
    }
}
