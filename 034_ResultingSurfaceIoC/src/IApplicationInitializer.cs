namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using Autodesk.Revit.UI;

/// <summary>
/// Takes the running Revit application once at start-up.
/// </summary>
internal interface IApplicationInitializer
{
	void Initialize(UIApplication app);
}
/// <summary>
/// Reads the excavation options for a given application instance.
/// </summary>
internal interface IApplicationContextProvider
{
	ExcavationOptions GetOptions(UIApplication app);
}
