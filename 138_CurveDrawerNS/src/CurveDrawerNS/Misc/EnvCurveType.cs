/*
 * Kinds of curve the drawer handles. Each member has an explicit integer, 0 through 15, so the
 * values stay fixed even if members are reordered.
 */
namespace CurveDrawerNS.Misc;

public enum EnvCurveType
{
    Line = 0,
    ArcByThreePoints = 1,
    ArcByTangent = 2,
    Hermite = 3,
    Nurb = 4,
    Circle = 5,
    Rectangle = 6,
    Ellipse = 7,
    FromReference = 8,
    PartialEllipse = 9,
    LineFillet = 10,
    Common = 11,
    Undefined = 12,
    InscribedCurve = 13,
    SpiralByTangent = 14,
    LineFilletSpiral = 15,
}
