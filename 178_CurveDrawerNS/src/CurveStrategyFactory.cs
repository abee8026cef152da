using System;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class CurveStrategyFactory : ICurveFactory
{
    public CurveStrategyFactory()
    {
    }

    /// <summary>
    /// Maps a curve kind to its dimension graphic; any kind other than Linear or Radial throws.
    /// </summary>
    public CurveDimensionGraphic Create(CurveKind kind, nint handle)
    {
        CurveDimensionGraphic graphic;

        switch (kind)
        {
            case CurveKind.Linear:
                graphic = new LinearCurveStrategy(handle);
                break;
            case CurveKind.Radial:
                graphic = new DimensionDrawer(handle);
                break;
            default:
                throw new ArgumentOutOfRangeException(StringCache.Get(1629211827), kind, null);
        }

        return graphic;
    }
}
