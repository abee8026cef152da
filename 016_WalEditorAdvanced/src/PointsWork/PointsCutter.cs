/*
 * Appends sample points along each wall's TopoProfile to its pnts list. For straight walls each
 * adjacent profile pair is added as is. For curved walls each span is tessellated in plan along
 * CrvZ0, and Z is interpolated linearly between the two profile points.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

using WalEditorAdvancedData;

using static GeometryHelpers;

namespace WalEditorAdvanced.PointsWork
{
    internal static class PointsCutter
    {
        public static void Cut(Document doc, ref List<WallData> wallDatas, double maxDistanceBetweenPoints = 0.164042)
        {
            for (int j = 0; j < wallDatas.Count; j++)
            {
                // Visits each adjacent pair (i, i+1); a profile with fewer than two points adds
                // nothing.
                for (int i = 0; i <= wallDatas[j].TopoProfile.Count - 2; i++)
                {
                    List<XYZ> prof = wallDatas[j].TopoProfile;

                    if (new iCurve(wallDatas[j].CrvZ0, doc: null).isLine())
                    {
                        // Shared interior profile points are appended twice, once as an end and
                        // once as the next start.
                        wallDatas[j].pnts.Add(prof[i]);
                        wallDatas[j].pnts.Add(prof[i + 1]);
                    }
                    else
                    {
                        XYZ p0 = Z00(prof[i]);
                        XYZ p1 = Z00(prof[i + 1]);

                        var ug = MagicTessellateEqualSegment(new iCurve(p0, p1, wallDatas[j].CrvZ0), maxDistanceBetweenPoints);

                        // Example: a span rising from Z 10 to 12 with 5 tessellated points gives
                        // stepZ 0.5, so points 1 to 4 get 10.5, 11, 11.5 and 12.
                        double stepZ = (prof[i + 1].Z - prof[i].Z) / (ug.Count - 1);
                        double stZ = prof[i].Z;

                        var toporg = prof[i];

                        wallDatas[j].pnts.Add(toporg);

                        for (int z = 1; z <= ug.Count - 1; z++)
                        {
                            var newP = new XYZ(ug[z].X, ug[z].Y, stZ + z * stepZ);

                            // A point is skipped if it lies within Revit's short-curve tolerance
                            // of the last point added.
                            if (wallDatas[j].pnts[wallDatas[j].pnts.Count - 1].DistanceTo(newP) > doc.Application.ShortCurveTolerance)
                            {
                                wallDatas[j].pnts.Add(newP);
                            }
                        }
                    }
                }
            }
        }
    }
}
