using System;
using System.Collections.Generic;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names
#pragma warning disable 1591

/// <summary>
/// Equality within a tolerance is not transitive, so grouping results depend on input order.
/// </summary>
internal sealed class ToleranceComparer : IEqualityComparer<double>
{
  private readonly double myTolerance;

  public ToleranceComparer(double fTolerance)
  {
    myTolerance = fTolerance;
  }

  public bool Equals(double fFirst, double fSecond)
  {
    return Math.Abs(fFirst - fSecond) < myTolerance;
  }

  public int GetHashCode(double fValue)
  {
    // Every value gets the same hash, since values within tolerance may lie on either side of
    // any rounding boundary, such as 0.4999 and 0.5001.
    return 0;
  }
}
