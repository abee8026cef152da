/*
 * Builds DirectShape elements from geometry lists in the document given to SetDocument, so
 * SetDocument must be called before any CreateShape. Every input object goes through
 * GetFlattenObjectsForDirectShape, which keeps bound geometry as it is and replaces each unbound
 * curve with two bound pieces: two arcs for an arc, two Hermite splines for other curves. Each
 * resulting object is checked alone against the new shape, and only the accepted ones are set as
 * its geometry. Calls without a category use Generic Models, while CreateShapeInCategory uses the
 * id last given to SetCategoryId.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using static System.Math;

namespace RevitFloorHoleCaps; // the floor hole caps' own classes: other parts hold global classes of the same names

internal sealed class DirectShapeFactory : IDocumentActivator
{
    private Document m_Document;
    private readonly ElementId m_Category;
    private ElementId m_Material;

    public DirectShapeFactory()
    {
        m_Category = new ElementId(BuiltInCategory.OST_GenericModel);
    }

    public void SetDocument(Document document)
    {
        m_Document = document;
    }

    public ElementId CreateShape(IList<GeometryObject> requredObject)
    {
        return CreateShape(requredObject, m_Category);
    }

    public ElementId CreateShape(IList<GeometryObject> requredObject, ElementId category)
    {
        var shape = DirectShape.CreateElement(m_Document, category);
        var allObjectsForPreview = GetFlattenObjectsForDirectShape(requredObject);
        // Each object is tested on its own, so one rejected piece drops only itself and not the
        // whole list; the element already exists before this filtering.
        var requredGeometryToDisplay = allObjectsForPreview.Where(a => IsValidShape(shape, a)).ToList();
        shape.SetShape(requredGeometryToDisplay);
        return shape.Id;
    }

    public ElementId CreateShape(GeometryObject requredObject)
    {
        return CreateShape(requredObject, m_Category);
    }

    public ElementId CreateShapeInCategory(GeometryObject requredObject)
    {
        // Passes m_Material, the id stored by SetCategoryId; it stays null until that method is
        // called.
        return CreateShape(new List<GeometryObject>() { requredObject }, m_Material);
    }

    public ElementId CreateShape(GeometryObject requredObject, ElementId category)
    {
        return CreateShape(new List<GeometryObject>() { requredObject }, category);
    }

    public IList<GeometryObject> GetFlattenObjectsForDirectShape(
        IList<GeometryObject> geometry)
    {
        return geometry.SelectMany(FlattenObjectForDirectShape).ToList();
    }

    private bool IsValidShape(DirectShape shape, GeometryObject obj)
    {
        return shape.IsValidShape(new List<GeometryObject> { obj });
    }

    private IEnumerable<GeometryObject> FlattenObjectForDirectShape(GeometryObject obj)
    {
        // Only unbound curves are split; any other object, bound curves included, passes through
        // as a one-item list.
        if (obj is not Curve { IsBound: false } curve)
            return new List<GeometryObject> { obj };
        
        return FlattenUnboundedCurve(curve);

    }


    private static List<Curve> FlattenUnboundedCurve(Curve c)
    {
        if (c is Arc arc)
        {
            return FlattenUnboundedArc(arc);
        }

        return FlattenUnboundedCurveCommon(c);
    }
    
    private static List<Curve> FlattenUnboundedCurveCommon(Curve c)
    {
        var cTesselation = c.Tessellate().ToList();
        // An unbound curve that tessellates into fewer than 3 points yields no pieces, so it is
        // left out of the shape entirely.
        if (cTesselation.Count < 3)
        {
            return new List<Curve>();
        }

        // The middle point is shared by both halves. With 7 tessellation points the index is 3,
        // the first range takes points 0 to 3 and the second range takes the 4 points 3 to 6.
        var indexOfLastCommonPoint = (int)Truncate((double)cTesselation.Count / 2);
        var firstList = cTesselation.GetRange(0, indexOfLastCommonPoint + 1);
        var secondtList = cTesselation.GetRange(indexOfLastCommonPoint, cTesselation.Count - 1 - indexOfLastCommonPoint + 1);
        var splines = new List<Curve>{
            HermiteSpline.Create(firstList, false),
            HermiteSpline.Create(secondtList, false)
        };
        splines.ForEach(spline => spline.SetGraphicsStyleId(c.GraphicsStyleId));
        return splines;
    }
    
    private static List<Curve> FlattenUnboundedArc(Arc arc)
    {
        var tesselation = arc.Tessellate();
        if (tesselation.Count < 5)
        {
            return FlattenUnboundedCurveCommon(arc);
        }

        Arc arc1;
        Arc arc2;
        try
        {
            // With 9 tessellation points: the shared index is 4 and indexMId1 is 2, so arc1 runs
            // from point 0 to point 4 through point 2; indexMid2 is (2 + 8) / 2 = 5, so arc2 runs
            // from point 4 to point 8 through point 5.
            var indexOfLastCommonPoint = (int)Truncate((double)tesselation.Count / 2);
            var indexMId1 = (int)Truncate((double)indexOfLastCommonPoint / 2);
            arc1 = Arc.Create(tesselation[0], tesselation[indexOfLastCommonPoint], tesselation[indexMId1]);

            var indexMid2 = (int)Truncate((double)(indexMId1 + tesselation.Count - 1) / 2);
            arc2 = Arc.Create(tesselation[indexOfLastCommonPoint], tesselation[tesselation.Count - 1], tesselation[indexMid2]);

        }
        catch
        {
            // If either Arc.Create call throws, the arc is split into two splines instead, so no
            // exception leaves this method.
            return FlattenUnboundedCurveCommon(arc);
        }

        return new List<Curve> { arc1, arc2 };
    }

    public void SetCategoryId(ElementId categoryId)
    {
        // Stores the id in m_Material, the field that CreateShapeInCategory reads.
        m_Material = categoryId;
    }

    public Document GetDocument()
    {
        return m_Document;
    }
}
