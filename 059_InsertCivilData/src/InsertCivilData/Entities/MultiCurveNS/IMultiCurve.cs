/*
 * Declares a curve built from several Revit curves and typed as alignment or profile. It can be
 * evaluated at a parameter for a point or a tangent direction, and it can be checked for validity.
 */
using InsertCivilData.Common;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Curve = Autodesk.Revit.DB.Curve;

namespace InsertCivilData.Entities.MultiCurveNS
{
    internal interface IMultiCurve
    {
        XYZ Evaluate(double param);
        bool IsValid();
        XYZ GetTangentDirection(double param);
        IList<Curve> GetCurves();
        MultiCurveType Type { get; }
    }
}
