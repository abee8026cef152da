/*
 * Extends Revit's XYZ point with tolerance checks, either on full 3D distance or on plan distance
 * after both points are dropped to Z = 0.
 */
using Autodesk.Revit.DB;

namespace prjUE
{
    public class iXYZ : XYZ
    {
        public iXYZ(XYZ p) : base(p.X, p.Y, p.Z)
        {
        }

        public iXYZ(double X, double Y, double Z) : base(X, Y, Z)
        {
        }

        public bool XYZCompare(XYZ p, double Epsilon)
        {
            if (DistanceTo(p) < Epsilon)
                return true;
            return false;
        }

        /// <summary>
        /// Height is ignored here: (1,2,0) and (1,2,9) match for any positive Epsilon, because both
        /// flatten to (1,2,0).
        /// </summary>
        public bool XYCompare(XYZ p, double Epsilon)
        {
            iXYZ pZ0 = new iXYZ(p).Z0();
            if (Z0().DistanceTo(pZ0) < Epsilon)
                return true;
            return false;
        }

        public iXYZ Z0()
        {
            return new iXYZ(X, Y, 0.0);
        }
    }
}
