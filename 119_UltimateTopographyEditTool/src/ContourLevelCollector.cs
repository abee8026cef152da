/*
 * Builds one ToleranceSet per distinct elevation by having Revit create a throwaway
 * TopographySurface spanning lowElevation to highElevation, reading the PolyLine objects from its
 * geometry, and then deleting the surface. Because it creates, regenerates and deletes an element,
 * a Revit transaction must be open on the document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ContourLevelCollector : IPointRangeProvider
{
    public ContourLevelCollector()
    {
    }

    public IList<ToleranceSet> GetPointRange(Document document, ElementId elementId, int lowElevation, int highElevation)
    {
        List<ToleranceSet> levels = new List<ToleranceSet>();
        HashSet<double> seenElevations = new HashSet<double>();

        // Two points at lowElevation and one at highElevation make a single sloped triangle, so
        // the surface covers the whole height range.
        TopographySurface surface = TopographySurface.Create(document, new List<XYZ>
        {
            new XYZ(0, 0, lowElevation),
            new XYZ(0, 1, lowElevation),
            new XYZ(1, 0, highElevation)
        });

        document.Regenerate();

        List<PolyLine> polyLines = surface.get_Geometry(new Options()).GetTransformed(Transform.Identity).OfType<PolyLine>().ToList();

        document.Delete(surface.Id);

        foreach (PolyLine polyLine in polyLines)
        {
            // Rounding to 2 places merges near-equal heights: 10.004 and 10.001 both become 10.0,
            // so only the first of those polylines yields a level.
            double elevation = Math.Round(polyLine.GetCoordinate(0).Z, 2);
            if (!seenElevations.Contains(elevation))
            {
                seenElevations.Add(elevation);

                _ = (document.GetElement(polyLine.GraphicsStyleId) as GraphicsStyle).GraphicsStyleCategory.LineColor;

                ToleranceSet level = new ToleranceSet(elevation, elevation, 0,
                    UltimateTopographyEditTool.Common.EnumsNS.IsogypsType.Single,
                    (BuiltInCategory)(-2001342));

                levels.Add(level);
            }
        }

        return levels;
    }
}
