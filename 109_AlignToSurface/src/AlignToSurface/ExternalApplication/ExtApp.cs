/*
 * On startup, passes the Revit application to the IoC container's application facade. Shutdown
 * does nothing.
 */
using AlignToSurface.Entities.Common;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace AlignToSurface.ExternalApplication;

public class ExtApp : IExternalApplication
{
	public Result OnStartup(UIControlledApplication application)
	{
		IoC.IoCContainer.ApplicationFacade.Start(application);
		return Result.Succeeded;
	}

	public Result OnShutdown(UIControlledApplication application)
	{
		return Result.Succeeded;
	}
}
