/*
 * Keeps temporary DirectShape previews in a document in three slots: a path built from curves, a
 * box around a chosen element, and a box around a highlighted element. Each slot remembers the id
 * of its shape, and every rebuild deletes the previous shape in that slot before creating the next
 * one. Boxes come from the element's bounding box in the active graphical view, padded and
 * extruded into a solid. The class also creates DirectShapes from arbitrary geometry lists.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Временные формы DirectShape для подсветки пути и элементов.
/// </summary>
internal sealed class DirectShapeManager : IElementBuilder
{
    /// <summary>
    /// Every box shape created here is handed to this registry, as is every curve list passed to
    /// BuildFromCurves.
    /// </summary>
    private readonly ShapeRegistry registry;

    /// <summary>
    /// Ids of the last path, element box and highlight box shapes; null or InvalidElementId means
    /// there is nothing to delete in that slot.
    /// </summary>
    private ElementId curveShapeId;

    private ElementId elementShapeId;

    private ElementId highlightShapeId;

    /// <summary>
    /// Used by every create and delete; each entry point sets it before deleting, since DeleteShape
    /// reads it.
    /// </summary>
    private Document document;

    /// <summary>
    /// Remembered so Build can redraw the element box later, as highlightedElement is for Commit.
    /// </summary>
    private Element shapedElement;

    private Element highlightedElement;

    public DirectShapeManager(ShapeRegistry x)
    {
        registry = x;
    }

    public void BuildFromCurves(Document x, IList<Curve> curves)
    {
        document = x;
        DeleteShape(curveShapeId);
        curveShapeId = CreateCurveShape(curves);
    }

    public void BuildFromElement(Element x)
    {
        document = x.Document;
        shapedElement = x;
        DeleteShape(elementShapeId);
        elementShapeId = CreateBoxShape(x);
    }

    /// <summary>
    /// Redraws the element box from the remembered element, and does nothing if none was set or it
    /// has been deleted since.
    /// </summary>
    public void Build()
    {
        if (!IsValid(shapedElement))
        {
            return;
        }

        BuildFromElement(shapedElement);
    }

    /// <summary>
    /// Removes only the element box; the path and highlight shapes stay, and the remembered element
    /// stays so Build can redraw it.
    /// </summary>
    public void Reset()
    {
        DeleteShape(elementShapeId);
    }

    /// <summary>
    /// Draws the highlight box around the given element, replacing the previous highlight box and
    /// remembering the element for Commit.
    /// </summary>
    public void ResetTo(Element x)
    {
        document = x.Document;
        highlightedElement = x;
        DeleteShape(highlightShapeId);
        highlightShapeId = CreateBoxShape(x);
    }

    public void Commit()
    {
        if (!IsValid(highlightedElement))
        {
            return;
        }

        ResetTo(highlightedElement);
    }

    /// <summary>
    /// Forgets all ids and elements without deleting anything, so shapes already created stay in
    /// the model and later rebuilds no longer remove them.
    /// </summary>
    public void Cancel()
    {
        curveShapeId = ElementId.InvalidElementId;
        elementShapeId = ElementId.InvalidElementId;
        highlightShapeId = ElementId.InvalidElementId;
        shapedElement = null;
        highlightedElement = null;
    }

    private bool IsValid(Element x)
    {
        return x != null && x.IsValidObject;
    }

    private ElementId CreateBoxShape(Element x)
    {
        // An element with no box in the active graphical view gets no shape, and InvalidElementId
        // is returned.
        var bBox = x.get_BoundingBox(new UIDocument(document).ActiveGraphicalView);
        var geometry = CreateBoxSolid(bBox);
        DirectShape shape = null;
        if (geometry != null)
        {
            shape = DirectShape.CreateElement(document, new ElementId(BuiltInCategory.OST_GenericModel));
            shape.SetShape(new List<GeometryObject> { geometry });
            registry.Register(shape);
            return shape.Id;
        }

        return ElementId.InvalidElementId;
    }

    private GeometryObject CreateBoxSolid(BoundingBoxXYZ x)
    {
        if (x == null)
        {
            return null;
        }

        // The base rectangle sits one foot below the box bottom, in the box's own coordinates; the
        // final transform places the solid in the model.
        var p0 = new XYZ(x.Min.X, x.Min.Y, x.Min.Z - 1d);
        var p1 = new XYZ(x.Max.X, x.Min.Y, x.Min.Z - 1d);
        var p2 = new XYZ(x.Max.X, x.Max.Y, x.Min.Z - 1d);
        var p3 = new XYZ(x.Min.X, x.Max.Y, x.Min.Z - 1d);
        Solid result = null;
        // Any failure while building the lines, loop or extrusion, such as a flat box whose
        // corners coincide, leaves result null and so no shape.
        try
        {
            var curves = new List<Curve>
            {
                Line.CreateBound(p0, p1),
                Line.CreateBound(p1, p2),
                Line.CreateBound(p2, p3),
                Line.CreateBound(p3, p0)
            };
            // The height adds one foot below, one foot above and one millimetre in feet: a box
            // from Z 0 to 10 gets a base at -1 and a height of 12.00328, so its top lands at
            // 11.00328.
            var height = x.Max.Z - x.Min.Z + 2d + 0.0032808398950131233;
            var loops = new List<CurveLoop> { CurveLoop.Create(curves) };
            var extrusion = GeometryCreationUtilities.CreateExtrusionGeometry(loops, XYZ.BasisZ, height);
            result = SolidUtils.CreateTransformed(extrusion, x.Transform);
        }
        catch
        {
        }

        return result;
    }

    private void DeleteShape(ElementId x)
    {
        // Null, invalid and already deleted ids are ignored and delete errors are swallowed, so
        // callers can call this unconditionally before each rebuild.
        if (x == null)
        {
            return;
        }

        if (x.Equals(ElementId.InvalidElementId))
        {
            return;
        }

        if (document.GetElement(x) == null || !document.GetElement(x).IsValidObject)
        {
            return;
        }

        try
        {
            document.Delete(x);
        }
        catch
        {
        }
    }

    private ElementId CreateCurveShape(IList<Curve> x)
    {
        // Unlike box shapes, the curve list is registered here rather than the new shape, and each
        // curve is set as geometry without an IsValidGeometry check.
        registry.Register(x);
        var shape = DirectShape.CreateElement(document, new ElementId(BuiltInCategory.OST_GenericModel));
        shape.SetShape(x.Cast<GeometryObject>().ToList());
        return shape.Id;
    }

    /// <summary>
    /// Returns null for empty input or for a category that DirectShape does not accept.
    /// </summary>
    public Element CreateFromGeometryInCategory(List<GeometryObject> x, Document doc, Category category)
    {
        if (!CollectionHelper.HasItems(x))
        {
            return null;
        }

        if (!DirectShape.IsValidCategoryId(category.Id, doc))
        {
            return null;
        }

        var shape = DirectShape.CreateElement(doc, category.Id);
        // Geometry that the shape rejects through IsValidGeometry is dropped, and null is returned
        // if none remains.
        var geometry = FilterGeometry(shape, x);
        if (!geometry.Any())
        {
            return null;
        }

        shape.SetShape(geometry);
        return shape;
    }

    public Element CreateFromGeometry(List<GeometryObject> x, Document doc)
    {
        if (!CollectionHelper.HasItems(x))
        {
            return null;
        }

        var shape = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
        var geometry = FilterGeometry(shape, x);
        if (!geometry.Any())
        {
            return null;
        }

        shape.SetShape(geometry);
        return shape;
    }

    private IList<GeometryObject> FilterGeometry(DirectShape shape, List<GeometryObject> input)
    {
        return input.Where(_ => shape.IsValidGeometry(_)).ToList();
    }
}
