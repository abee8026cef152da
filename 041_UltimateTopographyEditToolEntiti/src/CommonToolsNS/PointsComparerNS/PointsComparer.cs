/*
 * Returns the source points that have no reference point near them, using an R-tree built from the
 * reference list.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.PointsComparerNS
{
    internal class PointsComparer : IPointsComparer
    {
        private readonly IRTreeXYZComparer _rTreeXyzComparer;
        /// <summary>
        /// GetMissed sets this before the tree is built and Contains reads it, so Contains is
        /// meaningful only once GetMissed has run.
        /// </summary>
        private double _tolerance;

        public PointsComparer(IRTreeXYZComparer rTreeXyzComparer)
        {
            _rTreeXyzComparer = rTreeXyzComparer;
        }

        private bool Contains(XYZ point)
        {
            // A non-null nearest hit within tolerance counts as a match.
            return _rTreeXyzComparer.Nearest(point,_tolerance) is not null;
        }

        public IList<XYZ> GetMissed(IList<XYZ> reference, IList<XYZ> source, bool isFlat = false, double tolerance = 0.00001)
        {
            _tolerance = tolerance;
            _rTreeXyzComparer.InitialiseAndDistinct(reference, _tolerance, isFlat);

            
            // Where keeps the source order for the points that are not dropped.
            return source.Where(x => Contains(x) == false).ToList();
        }
    }
}
