using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.StartModeNS.GetConnectedPointsNS
{
    /// <summary>
    /// The topography element the tool edits in a document, and its highest point's elevation.
    /// </summary>
    internal static class SourceTopoExtensions
    {
        public static ITopoElement GetSourceTopo(this Document doc) => IoCContainer.TopoManager.GetTopoElement();

        public static double GetMaxElevation(this ITopoElement topoElement) =>
            topoElement.GetPoints().Max(p => p.Z);
    }
}
