using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace PlantingAreaSchedule.ExternalCommandNS
{
    /// <summary>
    /// The planting area schedule command: the application that the container holds runs its
    /// schedules behind the licence check.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class ExternalCommand : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            ServiceLocator.GetService<IStartable>().StartupWithLicenseCheck(commandData.Application);
            return Result.Succeeded;
        }
    }
}
