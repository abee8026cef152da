/*
 * Revit add-in entry point: startup resolves IStartupTask from the container and runs it, and
 * shutdown does nothing.
 */
namespace ExportLandXmlIoC.ExternalAppNS {
	

	using global::Autodesk.Revit.UI;

	public class ExternalApplication : IExternalApplication {
		public ExternalApplication() { }

		public Result OnStartup( UIControlledApplication application ) {
			DependencyContainer.Resolve<IStartupTask>().Start();

			return Result.Succeeded;
		}

		public Result OnShutdown( UIControlledApplication application ) => Result.Succeeded;
	}
}
