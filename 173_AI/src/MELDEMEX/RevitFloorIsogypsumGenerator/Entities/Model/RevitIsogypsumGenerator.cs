/*
 * Creates model curves for each elevation collection on a new horizontal sketch plane at that
 * elevation, applying the given line style only when its id is valid. This creates elements, so
 * Revit requires an open transaction.
 */
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

using AI.RevitFloorIsogypsumGenerator.Entities.Isogypsums;

namespace AI.RevitFloorIsogypsumGenerator.Entities.Model;

public class RevitIsogypsumGenerator : IIsogypsumGenerator
{
    public IEnumerable<ModelCurve> CreateIsogypsumModelLines(Document document, IEnumerable<IsogypsumsCollection> isogypsums, ElementId lineStyleId)
    {
        // ToList creates every element immediately. A lazy sequence would create new curves each
        // time it was enumerated.
        var isogypsumLines = isogypsums.SelectMany(a => CreateIsogypsumLines(document, a, lineStyleId)).ToList();

        return isogypsumLines;
    }

    static IEnumerable<ModelCurve> CreateIsogypsumLines(Document doc, IsogypsumsCollection items, ElementId lineStyleId)
    {
        // The plane passes through (0, 0, elevation) with an upward normal, so each collection's
        // curves lie at its elevation.
        var plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, items.Elevation * XYZ.BasisZ);
        // One sketch plane is created per collection, even when the collection has no curves.
        var sketchPlane = SketchPlane.Create(doc, plane);

        var modelCurves = new List<ModelCurve>();

        foreach (Curve isogypsumLine in items)
        {
            var modelCurve = doc.Create.NewModelCurve(isogypsumLine, sketchPlane);
            if (lineStyleId != ElementId.InvalidElementId)
            {
                modelCurve.LineStyle = doc.GetElement(lineStyleId);
            }

            modelCurves.Add(modelCurve);
        }

        return modelCurves;
    }
}
