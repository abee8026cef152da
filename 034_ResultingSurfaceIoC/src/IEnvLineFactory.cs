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
