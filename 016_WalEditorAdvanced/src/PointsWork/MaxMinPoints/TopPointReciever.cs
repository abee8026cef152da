/*
 * Returns the highest start-point Z over both chains plus the offset, ignoring each chain's final
 * end point.
 */
using System.Linq;

using WalEditorAdvancedData;

namespace WalEditorAdvanced.PointsWork.MaxMinPoints
{
    internal class TopPointReciever : IExtremumPointReciever
    {
        public double GetExtremumPoint(WallData wd, double plusAbsOffset)
        {
            return wd.LeftSegm.Select(x => x.p0.Z).Union(wd.RightSegm.Select(x => x.p0.Z)).Max() + plusAbsOffset;
        }
    }
}
