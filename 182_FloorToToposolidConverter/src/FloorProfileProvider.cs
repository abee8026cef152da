/*
 * Builds curve loops from a floor's sketch profile. It returns an empty list when the floor's
 * sketch element is not a Sketch.
 */
using Autodesk.Revit.DB;
using FloorToToposolidConverter.Tools;
using System.Collections.Generic;
using System.Linq;

internal sealed class FloorProfileProvider : ICurveLoopProvider
{
    public FloorProfileProvider() { }

    public IList<CurveLoop> GetCurveLoops(Floor floor)
    {
        var sketch = floor.Document.GetElement(floor.SketchId) as Sketch;
        if (sketch == null)
            return new List<CurveLoop>();

        // Curves from all profile arrays are merged, so loop membership comes only from the
        // regrouping done by OrderCurves2.
        var curves = sketch.Profile.Cast<CurveArray>().SelectMany(curveArray => curveArray.Cast<Curve>()).ToList();
        return GeomUtils.OrderCurves2(curves).Select(orderedCurves => CurveLoop.Create(orderedCurves)).ToList();
    }
}
