/*
 * Finds the points in a source list that have no counterpart in a reference list within a
 * tolerance, using an injected spatial comparer built from the reference points.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsComparerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.PointsComparerNS
{
    class PointsComparer : IPointsComparer
    {
        private readonly IRTreeXYZComparer _rTreeXyzComparer;
        /// <summary>
        /// Set by GetMissed before the comparer is built, and read by Contains on every lookup.
        /// </summary>
        private double _tolerance;

        public PointsComparer(IRTreeXYZComparer rTreeXyzComparer)
        {
            _rTreeXyzComparer = rTreeXyzComparer;
        }
        
        private bool Contains(XYZ point)
        {
            return _rTreeXyzComparer.Nearest(point,_tolerance) != null;
        }
        
        public IList<XYZ> GetMissed(IList<XYZ> reference, IList<XYZ> source, bool isFlat = false, double tolerance = 0.00001)
        {
            _tolerance = tolerance;
            _rTreeXyzComparer.InitialiseAndDistinct(reference, _tolerance, isFlat);
            // A source point counts as present when Nearest finds a reference point within
            // _tolerance. For example, with reference (0,0,0), source (0,0,0) and (1,0,0), and the
            // default tolerance, only (1,0,0) is returned.
            return source.Where(x => Contains(x) == false).ToList();
        }
    }
}
