/*
 * Builds contour data for legacy topography by letting Revit draw the contours itself. A throwaway
 * three-point surface sloping from the minimum to the maximum elevation is created, regenerated,
 * read for its polyline geometry and then deleted. Each distinct polyline height becomes one
 * entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.DevTools;
using UltimateTopographyEditTool.Entities.CommonToolsNS.VisualisationManagerNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.IsogypsManagerNS.IsogypsDataFactoryNS;

internal class TopographyIsogypsDataFactory : IIsogypsDataFactory
{
    public IList<IsogypsData> IsogypsData(Document document, ElementId typeId, int minElevation, int maxElevation)
    {
        var result = new List<IsogypsData>();
        var temporaryTopOption = new Options();
        var surfacePees = new List<XYZ>
        {
            new(0, 0, minElevation),
            new(0, 100, minElevation),
            new(100, 0, maxElevation)
        };
        // Creating and deleting this surface edits the document, so the caller needs an open
        // transaction. Regenerate is what makes the surface's contour geometry available to read.
        var temporaryTop = TopographySurface.Create(document, surfacePees);
        document.Regenerate();
        var verticalValues = new HashSet<double>();
        var topLines = temporaryTop.get_Geometry(temporaryTopOption)
            .GetTransformed(Transform.Identity)
            .OfType<PolyLine>()
            .ToList();
        document.Delete(temporaryTop.Id);

        foreach (var topGeometry in topLines)
        {
            // A contour lies at one height, so the Z of its second point is taken and rounded to
            // three places. Heights such as 12.0004 and 11.9996 both become 12.000, and the set
            // keeps only the first.
            var currentVertical = Math.Round(topGeometry.GetCoordinate(1).Z, 3);
            if(verticalValues.Contains(currentVertical)) continue;
            verticalValues.Add(currentVertical);
            var gs = document.GetElement(topGeometry.GraphicsStyleId) as GraphicsStyle;
            var color = gs.GraphicsStyleCategory.LineColor;
            var isoPoint= new IsogypsData(currentVertical, currentVertical, 0, IsogypsType.Main, BuiltInCategory.OST_DataLines);
            result.Add(isoPoint);
        }

        return result;
    }
}
