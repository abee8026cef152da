/*
 * Derives contour elevations for plain topography by building a temporary three-point
 * TopographySurface, reading the contour polylines generated on it and then deleting it. Each
 * distinct elevation becomes a base-contour entry whose start and stop are that elevation, with
 * step 0. Creating and deleting the surface changes the document, so callers need an open
 * transaction.
 */
namespace UltimateTopographyEditTool.Entities.CommonToolsNS.IsogypsManagerNS.IsogypsDataFactoryNS;

using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.VisualisationManagerNS;
using UltimateTopographyEditTool.Tools;

/// <inheritdoc cref="ToposolidIsogypsDataFactory" />
internal class TopographyIsogypsDataFactory : IIsogypsDataFactory
{
    /// <inheritdoc />
    public IList<IsogypsData> IsogypsData(Document document, ElementId typeId, int minElevation, int maxElevation)
    {
        var isogypsData = new List<IsogypsData>();
        var elevationHashSet = new HashSet<double>();

        // Two corners at minElevation and one at maxElevation make a sloped triangle, so contours
        // cover the whole range; with the manager's values that is -10000 to 10000.
        var boundaries = new List<XYZ>
        {
            new XYZ(0, 0, minElevation), new XYZ(0, 5, minElevation), new XYZ(5, 0, maxElevation)
        };

        var toposurface = TopographySurface.Create(document, boundaries);

        // Regenerate so the new surface has geometry to read before it is deleted.
        document.Regenerate();

        var fortOptions = new Options();

        var linePolies = toposurface.get_Geometry(fortOptions).GetTransformed(Transform.Identity).OfType<PolyLine>()
            .ToList();


        document.Delete(toposurface.Id);

        foreach (var polyLine in linePolies)
        {
            // Rounding to three decimals merges polylines of one contour level; for example,
            // 12.3456 and 12.3459 both give 12.346, and the hash set keeps one entry.
            var elevation = Math.Round(polyLine.GetCoordinate(0).Z, 3);

            if (elevationHashSet.Contains(elevation)) continue;
            elevationHashSet.Add(elevation);

            var data = new IsogypsData(elevation, elevation, 0, IsogypsType.BaseContour,
                BuiltInCategory.OST_TopographyContours);

            isogypsData.Add(data);
        }

        return isogypsData;
    }
}
