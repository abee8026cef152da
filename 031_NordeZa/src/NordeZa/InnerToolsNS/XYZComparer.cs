/*
 * Equality comparer for Revit points that counts two points as equal when they are under 1e-5
 * apart; a null on either side never matches.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace NordeZa.InnerToolsNS
{
    public class XYZComparer : IEqualityComparer<XYZ>
    {
        public bool Equals(XYZ x, XYZ y)
        {
            if (x == null || y == null)
            {
                return false;
            }
            return x.DistanceTo(y) < 1e-5;
        }

        public int GetHashCode(XYZ obj)
        {
            return obj.GetHashCode();
        }
    }
}
