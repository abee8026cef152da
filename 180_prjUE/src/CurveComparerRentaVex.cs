using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace prjUE
{
    /// <summary>
    /// Treats two curves as one when their end points match, in the same or in the opposite
    /// direction, to the host's own tolerance.
    /// </summary>
    public class CurveComparerRentaVex : IEqualityComparer<Curve>
    {
        public bool Equals(Curve crv1, Curve crv2)
        {
            if (crv1.GetEndPoint(0).IsAlmostEqualTo(crv2.GetEndPoint(0)) && crv1.GetEndPoint(1).IsAlmostEqualTo(crv2.GetEndPoint(1)))
                return true;
            return crv1.GetEndPoint(0).IsAlmostEqualTo(crv2.GetEndPoint(1)) && crv1.GetEndPoint(1).IsAlmostEqualTo(crv2.GetEndPoint(0));
        }

        /// <summary>
        /// One hash for all curves: matching to a tolerance cannot give near-equal curves equal
        /// hashes, so every pair is compared.
        /// </summary>
        public int GetHashCode(Curve obj)
        {
            return 0;
        }
    }
}
