namespace UltimateTopographyEditTool.ExternalApp
{ 
    using Autodesk.Revit.UI;
    using IoC;
    
    /// <summary>
    /// Add-in Application Class
    /// </summary>
    public class App : IExternalApplication
    {
        /// <summary>
        /// This method is called when the Revit Add-In is initialized
        /// </summary>
        /// <param name="application"> Controlled application to be loaded </param>
        /// <returns>
        /// The result indictes if the execution fails or succeeds and if the result will be persisted in the journal
        /// </returns>
        public Result OnStartup(UIControlledApplication application)
        {
            // Startup and shutdown both go through the same container-held facade, so the hooks
            // that the tool needs are registered once when the application loads.
            var applicationFacade = IoCContainer.ApplicationFacade;
            applicationFacade.ExternalAppActions(application);

            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            var applicationFacade = IoCContainer.ApplicationFacade;
            // Lets the facade undo what it registered at startup, since this is the last call the
            // add-in receives.
            applicationFacade.OnShutDownAppActions(application);
            return Result.Succeeded;
        }
    }

}
