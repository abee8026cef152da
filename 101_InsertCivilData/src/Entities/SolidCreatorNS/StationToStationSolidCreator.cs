/*
 * Builds solids for a roadway part by lofting each consecutive pair of its curve loops, using the
 * material of the part's cross section. Each solid is returned paired with that cross-section
 * element.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using InsertCivilData.Entities.CivilElements.RoadwayNS;
using InsertCivilData.Entities.MainViewItemNS;

namespace InsertCivilData.Entities.SolidCreatorNS
{
    internal class StationToStationSolidCreator : ISolidCreator
    {
        public IList<(GeometryObject, CrossSectionElement)> Create(RoadwayPart roadwayPart)
        {
            List<(GeometryObject, CrossSectionElement)> solids = new List<(GeometryObject, CrossSectionElement)>();
            IList<CurveLoop> curLoops = roadwayPart.CurveLoops;
            // For n loops there are at most n-1 lofts, for example 4 loops give 3. Fewer than two
            // loops give an empty list.
            for (int i = 0; i < curLoops.Count - 1; i++)
            {
                CurveLoop frontCurLoop = curLoops[i];
                CurveLoop backCurLoop = curLoops[i + 1];
                List<CurveLoop> curLoopList = new List<CurveLoop> { frontCurLoop, backCurLoop };
                // A pair that fails to loft is skipped, which leaves a gap between those two
                // stations.
                try
                {
                    Solid solid = GeometryCreationUtilities.CreateLoftGeometry(curLoopList,
                        new SolidOptions(roadwayPart.CrossSectionWithMaterial.Material.Id, ElementId.InvalidElementId));
                    solids.Add((solid, roadwayPart.CrossSectionWithMaterial));
                }
                catch
                {
                    // ignored
                }
            }

            return solids;
        }
    }
}
