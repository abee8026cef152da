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
