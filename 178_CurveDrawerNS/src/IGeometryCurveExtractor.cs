using Autodesk.Revit.DB;
using System.Collections.Generic;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Pulls curves out of a geometry object.
/// </summary>
internal interface IGeometryCurveExtractor
{
    /// <summary>
    /// The sequence is lazy, so the geometry must stay valid until it has been read.
    /// </summary>
    IEnumerable<Curve> ExtractCurves(GeometryObject geometryObject);
}
