using System.Reflection;
using System.Linq;
using System;
using CurveDrawerNS.Misc;
using Autodesk.Revit.DB;
using System.Collections.Generic;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Builds a DirectShape element from geometry objects.
/// </summary>
internal interface IGeometryShapeBuilder
{
    /// <summary>
    /// Creates a new element in the document and returns it.
    /// </summary>
    Element BuildShape(Document document, IList<GeometryObject> geometry);
    /// <summary>
    /// Replaces the geometry of an existing shape.
    /// </summary>
    void BuildShape(DirectShape directShape, List<GeometryObject> geometry);
}
