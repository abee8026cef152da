/*
 * Thins topo points in place: a later point within 0.5 of an earlier one, compared by Z00, is
 * removed, so the earlier point is kept.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace telreDex.PoinsWorks
{
    public static class NearbyTopoPointsDeleter
    {
        public static void Run(List<XYZ> verticesTopo)
        {
            for (int i = 0; i < verticesTopo.Count - 1; i++)
            {
                for (int j = i + 1; j < verticesTopo.Count; j++)
                {
                    if (verticesTopo[j].Z00().DistanceTo(verticesTopo[i].Z00()) < 0.5)
                    {
                        verticesTopo.RemoveAt(j);
                        // Step back so the element shifted into slot j is still checked.
                        j--;
                    }
                }
            }
        }
    }
}
