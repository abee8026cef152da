/*
 * Builds a VoidGeometryData from a wall's left and right segment chains with height zero. It then
 * sets that height one unit above the highest point of both chains, or one unit below the lowest,
 * depending on the receiver passed. SetVGDHeight reads s.VGD, so it must be filled first.
 */
using System.Linq;

using WalEditorAdvanced.PointsWork.MaxMinPoints;

using WalEditorAdvancedData;

namespace WalEditorAdvanced.PointsWork
{
    internal static class Convertator
    {
        internal static VoidGeometryData ToVGDWithoutHeight(this WallData s)
        {
            System.Collections.Generic.List<Autodesk.Revit.DB.XYZ> left = s.LeftSegm.Select(x => x.p0).ToList();
            // A chain of n segments gives n+1 points: every start point plus the last segment's
            // end point.
            left.Add(s.LeftSegm[s.LeftSegm.Count - 1].p1);

            System.Collections.Generic.List<Autodesk.Revit.DB.XYZ> right = s.RightSegm.Select(x => x.p0).ToList();
            right.Add(s.RightSegm[s.RightSegm.Count - 1].p1);

            var vgd = new VoidGeometryData(left, right, 0);
            return vgd;
        }
        internal static void SetVGDHeight(this WallData s, IExtremumPointReciever v)
        {
            System.Type t = v.GetType();

            double h;
            // Only an exact TopPointReciever goes up; any other receiver type takes the minimum
            // branch.
            if (t == typeof(TopPointReciever))
            {
                h = s.VGD.lft.Union(s.VGD.rght).ToList().Select(x => x.Z).Max() + 1;
            }
            else
            {
                h = s.VGD.lft.Union(s.VGD.rght).ToList().Select(x => x.Z).Min() - 1;
            }

            s.VGD.height = h;
        }
    }
}
