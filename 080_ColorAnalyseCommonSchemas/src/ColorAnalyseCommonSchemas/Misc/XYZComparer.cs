/*
 * Treats two Revit points as equal when they lie closer together than the tolerance (default
 * 0.00001).
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace ColorAnalyseCommonSchemas.Misc {
    public class XYZComparer : IEqualityComparer<XYZ> {
        private readonly double _tolerance;

        public XYZComparer(double tolerance = 0.00001) {
            _tolerance = tolerance;
        }

        public bool Equals(XYZ x, XYZ y) {
            // Returns false whenever either side is null, even when both are.
            if(x is null || y is null) { return false; }
            return x.DistanceTo(y) < _tolerance;
        }

        /// <summary>
        /// A constant hash puts every point in one bucket so Equals alone decides; nearby points
        /// would otherwise hash apart.
        /// </summary>
        public int GetHashCode(XYZ obj) => 1;
    }
}
