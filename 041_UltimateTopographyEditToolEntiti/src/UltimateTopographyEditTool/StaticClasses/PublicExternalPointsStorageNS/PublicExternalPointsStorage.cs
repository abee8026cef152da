/*
 * Stores a list of points against an element through the IExternalPointsStorage resolved from the
 * main container.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.StoragesNS.ExternalPointsStorageNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.StaticClasses.PublicExternalPointsStorageNS;

public static class PublicExternalPointsStorage
{
    public static void SavePoints(Element element, IList<XYZ> points)
    {
        IExternalPointsStorage storage = IoCContainer.ResolveMain<IExternalPointsStorage>();
        // Empty collections go in the second and fourth arguments, so only the points are passed.
        storage.Set(element, [], points, []);
    }
}
