/*
 * Covers preview creation only, either from an existing element id, as in ITopoElementFactory, or
 * from XYZ points together with a TopoElemType value.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoElementFactoryNS
{
    internal interface ITopoElementMainFactory
    {
        ITopoElement CreatePreviewTopoElement(Document doc, ElementId elemId);

        ITopoElement CreatePreviewTopoElementFromPoints(Document doc, IList<XYZ> points, TopoElemType topoElementType);
    }
}
