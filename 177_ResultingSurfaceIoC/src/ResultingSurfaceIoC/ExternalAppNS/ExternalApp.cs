using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using JetBrains.Annotations;


namespace ResultingSurfaceIoC.ExternalAppNS
{
    /// <summary>
    /// External app class for connection of a package to Revit database
    /// </summary>
    [UsedImplicitly]
    public class ExternalApp : IExternalApplication
    {
        #region Constructors

        public ExternalApp()
        {
        }
        #endregion
        #region Start&Stop

        /// <summary>
        /// Method that is excecuted at the time of start of the Revit
        /// </summary>
        /// <param name="application">Receives an object that is a Revit UI application</param>
        public Result OnStartup(UIControlledApplication application)
        {
            // Container start-up with the flag false; any failure here escapes OnStartup before
            // Succeeded is returned.
            DependencyContainer.GetInstance().OnStartUp(application, false);

            return Result.Succeeded;
        }

        /// <summary>
        /// Nothing to release on shutdown.
        /// </summary>
        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }




        #endregion
    }
}
