using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace ExportLandXmlIoC.Commands
{
    public partial class ExportLandXmlCommand
    {
        /// <summary>
        /// The export's start on this application: its services prepared, the selection window opened and the selection
        /// controller, with its LandXML exporter, run until the user exports or leaves.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            DependencyContainer.GetMasterHost().OnStartup(commandData.Application);
            return Result.Succeeded;
        }
    }
}
