namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

/// <summary>
/// Builds a line between two points so callers depend on the interface, not on one concrete line
/// type.
/// </summary>
internal interface IEnvLineFactory
{
	IRevitLine CreateLine(EnvPoint env1, EnvPoint env2);
}
