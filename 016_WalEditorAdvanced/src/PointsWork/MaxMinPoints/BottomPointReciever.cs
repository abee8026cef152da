/*
 * Returns the lowest start-point Z over both segment chains minus the offset; the final end points
 * are not included.
 */
using System.Linq;

using WalEditorAdvancedData;

namespace WalEditorAdvanced.PointsWork.MaxMinPoints
{
    internal class BottomPointReciever : IExtremumPointReciever
    {
        public double GetExtremumPoint(WallData wd, double plusAbsOffset)
        {
            return wd.LeftSegm.Select(x => x.p0.Z).Union(wd.RightSegm.Select(x => x.p0.Z)).Min() - plusAbsOffset;
        }
    }
}
