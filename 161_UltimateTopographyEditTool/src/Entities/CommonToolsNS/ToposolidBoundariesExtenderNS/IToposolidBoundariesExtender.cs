/*
 * SetSketchManager supplies an ISketchManager. Extend takes a document, XYZ points and a maximum
 * distance and returns a SketchLoop, the type that ISketchManager.GetLoop returns and
 * SubstituteSketch accepts.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS.SketchManagerNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidBoundariesExtenderNS
{
    internal interface IToposolidBoundariesExtender
    {
        SketchLoop Extend(Document doc, IList<XYZ> point, double maxDistance);

        void SetSketchManager(ISketchManager sketchManager);
    }
}
