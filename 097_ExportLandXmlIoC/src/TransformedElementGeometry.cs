/*
 * Face geometry of a picked element moved into place: the constructor reads the element's geometry
 * as seen in the document's active view, applies the transform and keeps the transformed objects
 * as a list, with the element id left invalid.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

internal sealed partial class TransformedElementGeometry : FaceGeometry
{
    private readonly IList<GeometryObject> _geometryObjects;
    private ElementId _elementId;
    private readonly Document _document;
    private readonly ElementReference _reference;
    private bool _isCollected;

    public TransformedElementGeometry(Document document, ElementReference reference)
    {
        _document = document;
        _reference = reference;
        Element element = GetElement();
        Transform transform = GetTransform();
        // Setting Options.View makes the geometry follow that view's detail level and visibility.
        var options = new Options { View = _document.ActiveView };
        // GetTransformed returns a new geometry element, so the element's own geometry is left
        // unmoved.
        _geometryObjects = element.get_Geometry(options).GetTransformed(transform).ToList();
        _elementId = ElementId.InvalidElementId;
    }
}
