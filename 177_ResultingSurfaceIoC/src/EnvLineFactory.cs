using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Builds lines between two EnvPoint values as EnvLine.
/// </summary>
internal sealed class EnvLineFactory : ILineFactory
{
    public EnvLineFactory()
    {
    }

    public IRevitLine CreateLine(EnvPoint start, EnvPoint end)
    {
        return new EnvLine(start, end);
    }
}
