using Autodesk.Revit.DB;
using System.Collections.Generic;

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
