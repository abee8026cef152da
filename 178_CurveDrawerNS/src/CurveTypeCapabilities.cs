/*
 * Maps a curve type to three fixed flags that tell whether it supports tangent, point and fillet
 * drawing options. The flags are computed once in the constructor and only read after that. Each
 * check is a switch in which any type that is not listed returns false. Line is the only type
 * listed in all three.
 */
using CurveDrawerNS.Misc;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Describes which drawing options a curve type supports
/// </summary>
internal sealed class CurveTypeCapabilities
{
    private readonly bool _isTangentSupported;
    private readonly bool _isPointSupported;
    private readonly bool _isFilletSupported;

    public CurveTypeCapabilities(EnvCurveType curveType)
    {
        _isTangentSupported = SupportsTangent(curveType);
        _isPointSupported = SupportsPoint(curveType);
        _isFilletSupported = SupportsFillet(curveType);
    }

    public bool IsTangentSupported()
    {
        return _isTangentSupported;
    }

    public bool IsPointSupported()
    {
        return _isPointSupported;
    }

    public bool IsFilletSupported()
    {
        return _isFilletSupported;
    }

    private bool SupportsFillet(EnvCurveType curveType)
    {
        // Circle and Rectangle also support points, while LineFillet and LineFilletSpiral support
        // fillet only.
        switch (curveType)
        {
            case EnvCurveType.Line:
            case EnvCurveType.Circle:
            case EnvCurveType.Rectangle:
            case EnvCurveType.LineFillet:
            case EnvCurveType.LineFilletSpiral:
                return true;
            default:
                return false;
        }
    }

    private bool SupportsPoint(EnvCurveType curveType)
    {
        switch (curveType)
        {
            case EnvCurveType.Line:
            case EnvCurveType.ArcByThreePoints:
            case EnvCurveType.Circle:
            case EnvCurveType.Rectangle:
            case EnvCurveType.FromReference:
                return true;
            default:
                return false;
        }
    }

    private bool SupportsTangent(EnvCurveType curveType)
    {
        // Apart from Line, ArcByThreePoints is the only type in both the tangent and the point
        // lists.
        switch (curveType)
        {
            case EnvCurveType.Line:
            case EnvCurveType.ArcByThreePoints:
            case EnvCurveType.ArcByTangent:
            case EnvCurveType.PartialEllipse:
            case EnvCurveType.InscribedCurve:
            case EnvCurveType.SpiralByTangent:
                return true;
            default:
                return false;
        }
    }
}
