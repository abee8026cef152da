/*
 * Treats two doubles as equal when they differ by less than a fixed tolerance, for hash-based
 * collections and LINQ set operations.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;


namespace UltimateTopographyEditTool.Common
{
    public class DoubleComparer : System.Collections.Generic.IEqualityComparer<double>
    {
        private readonly double _tolerance;


        public DoubleComparer(double tolerance)
        {
            _tolerance = tolerance;
        }   

        
        public bool Equals(double x, double y)
        {
            return Math.Abs(x - y) < _tolerance;
        }


        /// <summary>
        /// Every value hashes to 1, so hashed lookups fall back to calling Equals on each entry.
        /// </summary>
        public int GetHashCode(double obj)
        {
            return 1;
        }
    }
}
