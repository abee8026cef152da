/*
 * Revit add-in entry point. At startup it loads translations and registers an updater that fires
 * on any change to Generic Model elements; at shutdown it unregisters that updater.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace DistanceBetweenPoints.App;

public class Application : IExternalApplication
{
	public Result OnStartup(UIControlledApplication application)
	{
		Localizer.Initialize();
		Updater updater = new Updater(application);
		UpdaterRegistry.RegisterUpdater(updater);
		ElementCategoryFilter filter = new ElementCategoryFilter(BuiltInCategory.OST_GenericModel);
		UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), filter, Element.GetChangeTypeAny());
		return Result.Succeeded;
	}

	public Result OnShutdown(UIControlledApplication application)
	{
		// A fresh instance yields the same id, because the id depends only on the add-in id and a
		// fixed GUID.
		Updater updater = new Updater(application);
		UpdaterRegistry.UnregisterUpdater(updater.GetUpdaterId());
		return Result.Succeeded;
	}
}
