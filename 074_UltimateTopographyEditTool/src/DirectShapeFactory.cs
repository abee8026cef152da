/*
 * Creates DirectShape elements from geometry in a document that must be stored first through
 * ResolveElement(Document), because every creating overload uses that stored document. When no
 * category is given, the Generic Model category is used. Before the geometry is assigned, each
 * unbound curve is replaced by two Hermite splines built from its tessellation points, and all
 * other geometry passes through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class DirectShapeFactory : IGeometryResolver
{
    private Document document;
    private ElementId defaultCategoryId = new ElementId(BuiltInCategory.OST_GenericModel);


    public void ResolveElement(Document doc)
    {
        document = doc;
    }


    public ElementId ResolveElement(IList<GeometryObject> geometry)
    {
        return this.ResolveElement(geometry, defaultCategoryId);
    }


    public ElementId ResolveElement(IList<GeometryObject> geometry, ElementId categoryId)
    {
        // This adds an element to the document, so it needs an open transaction, as every Revit
        // model change does.
        DirectShape shape = DirectShape.CreateElement(document, categoryId);
        IList<GeometryObject> expanded = this.ExpandGeometry(geometry);
        shape.SetShape(expanded);
        return shape.Id;
    }


    public ElementId ResolveElement(GeometryObject geometry)
    {
        return this.ResolveElement(geometry, defaultCategoryId);
    }


    public ElementId ResolveElement(GeometryObject geometry, ElementId categoryId)
    {
        return this.ResolveElement(new List<GeometryObject>
        {
            geometry
        }, categoryId);
    }


    private IList<GeometryObject> ExpandGeometry(IList<GeometryObject> geometry)
    {
        return (from geometryObject in geometry
                from expanded in this.ExpandGeometry(geometryObject)
                select expanded).ToList();
    }


    private IEnumerable<GeometryObject> ExpandGeometry(GeometryObject geometry)
    {
        if (geometry is Curve curve)
        {
            // Bound curves are kept as they are, and unbound curves are split into splines.
            return !curve.IsBound ? SplitUnboundCurve(curve) : new List<Curve>
            {
                curve
            };
        }

        return new List<GeometryObject>
        {
            geometry
        };
    }


    private static List<Curve> SplitUnboundCurve(Curve source)
    {
        List<XYZ> points = source.Tessellate().ToList();
        // With fewer than three points the curve yields an empty list, so it is left out of the
        // shape.
        if (points.Count < 3)
        {
            return new List<Curve>();
        }
        // Example: 5 points give middle 2, so the first half holds indices 0 to 2 and the second
        // half holds 5-1-2+1 = 3 points, indices 2 to 4. The shared middle point joins the two
        // splines.
        int middle = (int)Math.Truncate((double)points.Count / 2.0);
        List<XYZ> firstHalf = points.GetRange(0, middle + 1);
        List<XYZ> secondHalf = points.GetRange(middle, points.Count - 1 - middle + 1);
        var curves = new List<Curve>
        {
            HermiteSpline.Create(firstHalf, false),
            HermiteSpline.Create(secondHalf, false)
        };
        // Each new spline keeps the graphics style of the curve it replaces.
        curves.ForEach(curve => curve.SetGraphicsStyleId(source.GraphicsStyleId));
        return curves;
    }


    /// <summary>
    /// This is null until ResolveElement(Document) has been called.
    /// </summary>
    public Document ResolveElement()
    {
        return document;
    }
}
