/*
 * Declares a tool entry point that returns a named tuple of success and create flags.
 */
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;

namespace UltimateTopographyEditTool.Entities.FacesAdderNS
{
    interface IFacesAdder
    {
        (bool success, bool create) Start(UIApplication uiApp);
    }
}
