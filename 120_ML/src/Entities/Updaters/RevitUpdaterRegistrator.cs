/*
 * Registers an updater with UpdaterRegistry as optional and adds its trigger from the updater's
 * own filter and change type. It also hooks the updater's handlers to the start and end of
 * synchronise-with-central.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace ML.Entities.Updaters
{
	public class RevitUpdaterRegistrator : IUpdaterRegistrator
	{
		public void RegisterUpdater(UIControlledApplication application, IElementUpdater updater)
		{
			UpdaterRegistry.RegisterUpdater(updater, true);
			UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), updater.GetFilter(), updater.GetChangeType());
			application.ControlledApplication.DocumentSynchronizingWithCentral += updater.SynchronisationStarted;
			application.ControlledApplication.DocumentSynchronizedWithCentral += updater.SynchronisationFinished;
		}
	}
}
