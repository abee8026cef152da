/*
 * A chain of curves forming an alignment or a profile; it can be evaluated by parameter or by X,
 * gives tangents, checks its validity, makes transformed copies, and exposes both its Revit curves
 * and its civil curves.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using InsertCivilData.Common;

namespace InsertCivilData.Entities.MultiCurveNS
{
    internal interface IMultiCurve
    {
        XYZ Evaluate(double param);
        bool IsValid();
        XYZ GetTangentDirection(double param);
        IList<Curve> GetCurves();
        MultiCurveType Type { get; }
        IMultiCurve CreateTransformed(Transform transform);

        IList<CivilCurve> GetCivilCurves();

        XYZ EvaluateByX(double d);
    }
}
