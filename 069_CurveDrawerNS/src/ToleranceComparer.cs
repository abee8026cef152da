using System;
using System.Collections.Generic;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Equality comparer for doubles that treats near values as one, for use in distinct or grouping
/// operations.
/// </summary>
internal sealed class ToleranceComparer : IEqualityComparer<double>
{
	private readonly double collectionAroundValue;

	public ToleranceComparer(double collectionAroundValue = 0.00001)
	{
		this.collectionAroundValue = collectionAroundValue;
	}

	public bool Equals(double x, double y)
	{
		// Values closer than the tolerance count as equal; with the default 0.00001, 1.000004
		// equals 1.000010 but 1.0 does not equal 1.00002.
		return Math.Abs(x - y) < collectionAroundValue;
	}

	public int GetHashCode(double obj)
	{
		// Every value hashes to 1, so hashed collections fall back to Equals for all items;
		// tolerant equality is not transitive, so no bucketing by value could keep near-equal
		// doubles together.
		return 1;
	}
}
