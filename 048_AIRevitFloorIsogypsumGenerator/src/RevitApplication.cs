using AI.RevitFloorIsogypsumGenerator.IoC;
using Autodesk.Revit.UI;

namespace AI.RevitFloorIsogypsumGenerator
{
    /// <summary>
    /// Данный класс запускает работу плагина и останавливает её.
    /// </summary>
    public class RevitApplication : IExternalApplication
    {
        /// <summary>
        /// Данный метод вызывается при запуске Revit.
        /// </summary>
        /// <param name="application">Класс, в котором есть методы для манипулирования UI Revit.</param>
        public Result OnStartup(UIControlledApplication application)
        {
            // The licence is validated before the facade starts, so no service is resolved and
            // nothing is attached to the Revit UI until that check returns.
            LorriRenLicenser.Validate();
            // This is the first use of the container, so every registration is built here on
            // startup.
            IoCContainer.ApplicationFacade.Start(application);

            return Result.Succeeded;
        }

        /// <summary>
        /// Данный метод вызывается при закрытии приложения Autodesk Revit.
        /// </summary>
        /// <param name="application">Класс, в котором есть методы для манипулирования UI Revit.</param>
        public Result OnShutdown(UIControlledApplication application)
        {
            // Nothing is released here, and the container lives until the process exits.
            return Result.Succeeded;
        }
    }
}
