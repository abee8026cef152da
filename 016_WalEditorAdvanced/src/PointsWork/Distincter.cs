/*
 * Replaces each wall's pnts with a new list that keeps one point per group XYZComparer, built from
 * the document, treats as equal.
 */
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

using WalEditorAdvanced.Common;

using WalEditorAdvancedData;

namespace WalEditorAdvanced.PointsWork
{
    internal static class Distincter
    {
        public static void Distinct(Document doc, ref List<WallData> wallDatas)
        {
            for (int i = 0; i < wallDatas.Count; i++)
            {
                wallDatas[i].pnts = wallDatas[i].pnts.Distinct(new XYZComparer(doc)).ToList();
            }
        }
    }
}
