/*
 * Collect turns a Document and a SketchCurve list into a SketchLoop list.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS.SketchLoopsCollectorNS
{
    internal interface ISketchLoopsCollector
    {
        IList<SketchLoop> Collect(Document doc, IList<SketchCurve> sketchCurves);
    }
}
