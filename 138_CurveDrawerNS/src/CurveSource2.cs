/*
 * An abstract curve source with settable geometry, parameter and index. Subclasses supply the
 * point projection and the list of curves.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

internal abstract class CurveSource2
    {
        public GeometryObject Geometry { get; set; }

        public double Parameter { get; set; }

        public int Index { get; set; }

        public abstract XYZ ProjectPoint(XYZ point);

        public abstract IList<Curve> GetCurves();
    }
