/*
 * Pairs a point with its XML index, so merging and slot placement keep the original numbering.
 */
using Autodesk.Revit.DB;

namespace InsertCivilData.Entities.CivilElements.CivilTopographySurfaceNS
{
    class PointWithIndex
    {
        public PointWithIndex(int position, XYZ point)
        {
            Position = position;
            Point = point;
        }

        public int Position { get; }
        public XYZ Point { get; }
    }
}
