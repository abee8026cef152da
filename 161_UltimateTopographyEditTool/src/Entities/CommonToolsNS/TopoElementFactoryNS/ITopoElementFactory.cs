/*
 * Two ways to get an ITopoElement in a document: a preview built from an existing element id, or
 * an element built from XYZ points.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoElementFactoryNS
{
    internal interface ITopoElementFactory
    {
        ITopoElement CreatePreviewTopoElement(Document doc, ElementId elemId);

        ITopoElement CreateTopoElement(Document doc, IList<XYZ> points);
    }
}
