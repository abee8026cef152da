using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What the tool calls on DirectShapeFactory, its implementation.
/// </summary>
internal interface IGeometryResolver
{
    void ResolveElement(Document doc);
    ElementId ResolveElement(IList<GeometryObject> geometry);
    ElementId ResolveElement(IList<GeometryObject> geometry, ElementId categoryId);
    ElementId ResolveElement(GeometryObject geometry);
    ElementId ResolveElement(GeometryObject geometry, ElementId categoryId);
    Document ResolveElement();
}
