/*
 * Declares a service that takes a Document in Initialize and returns one from GetDocument, maps
 * geometry objects, singly or as a list with a given id, to ElementIds, and releases ids.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

internal interface IElementResolver
{
    void Initialize(Document document);

    ElementId ResolveElementIds(IList<GeometryObject> geometryObjects, ElementId elementId);

    ElementId ResolveElementId(GeometryObject geometryObject);

    ElementId FindElementId(GeometryObject geometryObject);

    void Release(ElementId elementId);

    Document GetDocument();
}
