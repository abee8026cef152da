/*
 * Wraps a Revit line so it can be placed in a document as a generic-model DirectShape.
 * Construction gives the line a sketch-lines graphics style, CreateShape builds the element from a
 * copy raised 0.1 along Z, and GetShapeId reports the element's id once it exists.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using MeshProcessing.Entities.TopoElementsNS;

internal sealed class LineDirectShape
{
    private readonly Line _line;
    private DirectShape _ds;
    private readonly Document _doc;
    public LineDirectShape(Document doc, Line line)
    {
        _line = line;
        _doc = doc;

        MarkEdge(_line);
    }

    private void MarkEdge(Line line)
    {
        // Takes the first GraphicsStyle whose category is sketch lines; if none is found, the line
        // gets InvalidElementId.
        var id = GetGst();
        line.SetGraphicsStyleId(id);
    }

    public void CreateShape(Document doc)
    {
        _ds = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
        new MarkStorage().Set(_ds);

        // The shape holds a translated copy, so _line itself keeps its original position.
        _ds.SetShape(new List<GeometryObject> { _line.CreateTransformed(Transform.CreateTranslation(XYZ.BasisZ * 0.1)) });
    }

    public ElementId GetShapeId()
    {
        // Until CreateShape has run, _ds is null and this returns InvalidElementId.
        return _ds?.Id ?? ElementId.InvalidElementId;
    }

    private ElementId GetGst()
    {
        var categoryId = new ElementId(BuiltInCategory.OST_SketchLines);
        return new FilteredElementCollector(_doc)
            .OfClass(typeof(GraphicsStyle))
            .Cast<GraphicsStyle>()
            .FirstOrDefault(p => p.GraphicsStyleCategory.Id == categoryId)
            ?.Id ?? ElementId.InvalidElementId;
    }
}
