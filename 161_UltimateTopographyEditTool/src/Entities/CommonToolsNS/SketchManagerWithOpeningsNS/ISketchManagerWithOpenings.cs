/*
 * Takes an element and its curves and returns a curve list, with a flag that decides whether
 * shafts are included.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.SketchManagerWithOpeningsNS
{
    internal interface ISketchManagerWithOpenings
    {
        IList<Curve> AddOpenings(Element element, IList<Curve> curves, bool includeShafts);
    }
}
