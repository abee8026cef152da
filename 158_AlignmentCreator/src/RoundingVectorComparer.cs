/*
 * Compares g3 vectors by their components rounded to a fixed number of decimal places, so nearly
 * equal points can share one dictionary key.
 */
using g3;
using System.Collections.Generic;

//Is used as a Comparer for Dictionaries with Vector3d keys, rounded to a number of decimal places
internal sealed class RoundingVectorComparer : IEqualityComparer<Vector3d>
{
    private readonly int _decimalPlaces;

    /// <summary>
    /// Math.Round accepts 0 to 15 places, so the default is the largest allowed value.
    /// </summary>
    public RoundingVectorComparer(int decimalPlaces = 15)
    {
        _decimalPlaces = decimalPlaces;
    }

    /// <summary>
    /// With 2 places, x values of 1.004 and 0.996 both round to 1.00, so they count as equal.
    /// </summary>
    public bool Equals(Vector3d a, Vector3d b)
    {
        return (System.Math.Round(a.x, _decimalPlaces) == System.Math.Round(b.x, _decimalPlaces)) &&
            (System.Math.Round(a.y, _decimalPlaces) == System.Math.Round(b.y, _decimalPlaces)) &&
            (System.Math.Round(a.z, _decimalPlaces) == System.Math.Round(b.z, _decimalPlaces));
    }

    public int GetHashCode(Vector3d obj)
    {
        int hash = 17;
        hash = hash * 31 + System.Math.Round(obj.x, _decimalPlaces).GetHashCode();
        hash = hash * 31 + System.Math.Round(obj.y, _decimalPlaces).GetHashCode();
        hash = hash * 31 + System.Math.Round(obj.z, _decimalPlaces).GetHashCode();
        return hash;
    }
}
