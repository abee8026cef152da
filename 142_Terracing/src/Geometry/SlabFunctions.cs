/*
 * Reads the boundary loops of a floor from the Sketch element it depends on. Sketches are found
 * among the floor's dependent elements, and a sketch is accepted when its own Floor-class
 * dependents include this floor. Each CurveArray of its profile becomes a CurveLoop, and only
 * closed loops are returned.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace Terracing.Geometry
{
    static class SlabFunctions
    {
        public static List<CurveLoop> GetSketch(Floor floor)
        {
            var curveLoops = new List<CurveLoop>();

            var dependentFilter = new ElementClassFilter(typeof(Sketch));
            var parentFilter = new ElementClassFilter(typeof(Floor));

            var sketches = floor
                .GetDependentElements(dependentFilter)
                .Select(x => floor.Document.GetElement(x) as Sketch)
                .ToList();

            Sketch element = null;
            List<ElementId> parentElements;

            // The break leaves only the inner loop, so when several sketches match, the last one
            // in the list is used.
            foreach (var sketch in sketches)
            {
                parentElements = sketch.GetDependentElements(parentFilter).ToList();
                foreach (var parentElement in parentElements)
                {
                    if (parentElement.Equals(floor.Id))
                    {
                        element = sketch;
                        break;
                    }
                }
            }

            // With no matching sketch, the list comes back empty.
            if (element != null)
            {
                foreach (CurveArray curveArray in element.Profile)
                {
                    var curveLoop = new CurveLoop();
                    foreach (Curve curve in curveArray)
                        curveLoop.Append(curve);

                    curveLoops.Add(curveLoop);
                }

                curveLoops = curveLoops.Where(x => !x.IsOpen()).ToList();
            }

            return curveLoops;
        }
    }
}
