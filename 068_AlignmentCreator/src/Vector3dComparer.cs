/*
 * Treats two g3 vectors as equal when every component matches after rounding to _digits decimals.
 * Hashes the same rounded values, so equal vectors share a hash.
 */
using System;
using System.Collections.Generic;
using g3;

internal sealed class Vector3dComparer : IEqualityComparer<Vector3d>
{
    private readonly int _digits;

    public Vector3dComparer(int digits = 15)
    {
        _digits = digits;
    }

    public bool Equals(Vector3d a, Vector3d b)
    {
        // Rounding makes buckets, not a tolerance: with 3 digits, x = 1.0004 equals 1.0001 (both
        // round to 1.000) but not 1.0006 (which rounds to 1.001).
        return Math.Round(a.x, _digits) == Math.Round(b.x, _digits)
               && Math.Round(a.y, _digits) == Math.Round(b.y, _digits)
               && Math.Round(a.z, _digits) == Math.Round(b.z, _digits);
    }

    public int GetHashCode(Vector3d vector)
    {
        int hash = 17;
        hash = hash * 31 + Math.Round(vector.x, _digits).GetHashCode();
        hash = hash * 31 + Math.Round(vector.y, _digits).GetHashCode();
        hash = hash * 31 + Math.Round(vector.z, _digits).GetHashCode();
        return hash;
    }
}
