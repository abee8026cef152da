/*
 * Declares four queries that each take one Element and return an XYZ list. One returns current
 * element points and three return reference-surface points, two of them for the create-from-saved
 * and create-new cases.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.PointsExtractorNS
{
    internal interface IPointsExtractor
    {
        IList<XYZ> GetReferenceSurfacePoints(Element element);

        IList<XYZ> GetCurrentElemPoints(Element elem);

        IList<XYZ> GetReferenceSurfacePointsForCreateFromSavedPoints(Element toposolid);

        IList <XYZ> GetReferenceSurfacePointsForCreateNew(Element toposolid);
    }
}
