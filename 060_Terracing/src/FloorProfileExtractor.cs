/*
 * Finds the sketch that defines a floor and turns its profile into closed curve loops. It gathers
 * the Sketch elements that depend on the floor and picks the one whose own dependent floors
 * include this floor's id. Each curve array of that sketch's profile becomes one CurveLoop. If no
 * sketch matches, an empty list is returned.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

internal static class FloorProfileExtractor
{
    public static List<CurveLoop> ExtractFloorProfile(Floor floor)
    {
        List<CurveLoop> loops = new List<CurveLoop>();
        ElementClassFilter sketchFilter = new ElementClassFilter(typeof(Sketch), false);
        ElementClassFilter floorFilter = new ElementClassFilter(typeof(Floor), false);
        List<Sketch> sketches = floor.GetDependentElements(sketchFilter)
            .Select(id => floor.Document.GetElement(id) as Sketch)
            .ToList();

        Sketch floorSketch = null;
        foreach (Sketch sketch in sketches)
        {
            List<ElementId> dependentIds = sketch.GetDependentElements(floorFilter).ToList();
            foreach (ElementId id in dependentIds)
            {
                if (id.Equals(floor.Id))
                {
                    floorSketch = sketch;
                    // The break leaves only the inner loop, so the outer loop keeps checking
                    // sketches, and a later match would replace this one.
                    break;
                }
            }
        }

        if (floorSketch != null)
        {
            foreach (CurveArray curveArray in floorSketch.Profile)
            {
                CurveLoop loop = new CurveLoop();
                foreach (Curve curve in curveArray)
                {
                    loop.Append(curve);
                }
                loops.Add(loop);
            }
            // Loops that are not closed are dropped here, so only closed loops are returned.
            loops = loops.Where(loop => !loop.IsOpen()).ToList();
        }
        return loops;
    }
}
