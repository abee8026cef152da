/*
 * Declares a single operation that takes a UIApplication, a source Element, a destination Element
 * and a CopySettings value, and returns nothing.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;

namespace UltimateTopographyEditTool.Entities.DataCopierNS
{
    public interface IDataCopier
    {
        void SubstituteData(UIApplication uiApp, Element sourceElement, Element destinationElement, CopySettings copySettings);
    }
}
