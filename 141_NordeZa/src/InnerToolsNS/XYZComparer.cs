/*
 * Treats two points as equal when they are less than 0.00001 apart. GetHashCode returns 0 for
 * every point, so hash-based operations such as Distinct compare pairs through Equals.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace NordeZa.InnerToolsNS
{
  public class XYZComparer : IEqualityComparer<XYZ>
  {
    private const double _epsilon = 0.00001d;

    public bool Equals(XYZ x, XYZ y)
    {
      // A null argument makes the comparison false, even when both arguments are null.
      if (x == null || y == null) return false;
      return x.DistanceTo(y) < _epsilon;
    }

    public int GetHashCode(XYZ obj)
    {
      return 0;
    }
  }
}
