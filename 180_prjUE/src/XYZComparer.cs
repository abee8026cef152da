using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace prjUE
{
    public class XYZComparer : IEqualityComparer<XYZ>
    {
        public bool Equals(XYZ p1, XYZ p2)
        {
            if (mFunction.XYZCompare(p1, p2, 2))
            {
            return true;
            }
            return false;
        }


        // Эти два метода нужны для Distinct(). Они корректны, и при этом Distinct() работает.
        public int GetHashCode(XYZ obj)
        {
            // Returning a constant hash sends every pair to Equals. Tolerance-based equality
            // cannot give equal hashes to nearby points.
            return 0;
        }        
    }
}
