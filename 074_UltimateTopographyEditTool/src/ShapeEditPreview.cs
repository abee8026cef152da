/*
 * Builds and moves a temporary footprint preview for a set of elements. ApplyChange(doc, elements)
 * must run first. It stores the document and active view, grows the elements' common bounding box
 * into a solid, and takes that solid's base outline on a plane facing the view. It then styles the
 * outline as Move and creates two elements from the same curves: a fixed outline and a movable
 * preview. ApplyChange(start, end) reshapes the preview, and DeletePreview removes whichever of
 * the two elements still exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.BoundingBoxExtensionsNS;
using UltimateTopographyEditTool.Common.Compareres;
using UltimateTopographyEditTool.Common.EnumsNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ShapeEditPreview : IRegionEditor
{
    private readonly IPlaneConsumer planeConsumer;
    private Document document;
    private View activeView;
    private ElementId outlineId;
    private ElementId previewId;
    private IList<Curve> previewCurves;


    public ShapeEditPreview(IPlaneConsumer consumer)
    {
        planeConsumer = consumer;
    }


    public void ApplyChange(Document doc, IList<Element> elements)
    {
        SetDocument(doc);
        BoundingBoxXYZ box = GetCommonBox(elements);
        IList<Curve> outline = GetOutlineCurves(box);
        ApplyMoveStyle(outline);
        // This is a second list holding the same curve objects, so both elements start out
        // identical.
        List<Curve> curves = (from Curve curve in outline
                select curve).ToList();
        outlineId = ServiceLocator.GetGeometryResolver().ResolveElement(outline.Cast<GeometryObject>().ToList());

        previewId = ServiceLocator.GetGeometryResolver().ResolveElement(curves.Cast<GeometryObject>().ToList());
        // These untouched curves stay the source for every later move, so moves never add up.
        previewCurves = curves;
    }


    public void ApplyChange(XYZ start, XYZ end)
    {
        // Example: start (0,0,0) and end (3,4,0) place the preview 3 along X and 4 along Y from
        // the original outline, whatever earlier calls did.
        XYZ offset = end - start;
        Transform translation = Transform.CreateTranslation(offset);
        List<Curve> moved = (from Curve curve in previewCurves
                select curve.CreateTransformed(translation)).ToList();
        (document.GetElement(previewId) as DirectShape)?.SetShape(moved.Cast<GeometryObject>().ToList());
    }


    public void DeletePreview()
    {
        // IsAlive skips ids that are null, invalid, or point to elements already deleted.
        if (IsAlive(outlineId)) document.Delete(outlineId);
        if (IsAlive(previewId)) document.Delete(previewId);
    }


    /// <summary>
    /// The order is outline then preview, and both ids are null before the first ApplyChange(doc,
    /// elements).
    /// </summary>
    public IList<ElementId> GetPreviewIds() => new List<ElementId>
    {
        outlineId,
        previewId
    };


    private void ApplyMoveStyle(IList<Curve> curves)
    {
        ServiceLocator.GetLineStyleService().SetLineStyle(curves, InnerLineStyle.Move);
    }


    private IList<Curve> GetOutlineCurves(BoundingBoxXYZ box)
    {
        Solid solid = CreateBoxSolid(box);
        XYZ normal = GetProjectionDirection();
        XYZ origin = GetBaseVertex(solid, normal);
        Plane plane = CreatePlane(normal, origin);
        // The plane's normal and origin are passed to the consumer before the outline curves are
        // computed.
        planeConsumer.ProcessPlane(normal, origin);
        return GetBaseCurves(solid, plane);
    }


    private IList<Curve> GetBaseCurves(Solid solid, Plane plane)
    {
        // The analyzer projects the solid along the normal onto the plane, and all edge loops of
        // that base are flattened into one curve list.
        return ExtrusionAnalyzer.Create(solid, plane, plane.Normal).GetExtrusionBase().GetEdgesAsCurveLoops().SelectMany(loop => loop).ToList();
    }


    private Plane CreatePlane(XYZ normal, XYZ origin)
    {
        return Plane.CreateByNormalAndOrigin(normal, origin);
    }


    private XYZ GetBaseVertex(Solid solid, XYZ normal)
    {
        // Box corners are shared by several edges, so points within 1e-05 of each other are
        // merged.
        var vertices = (from vertex in solid.Edges.Cast<Edge>().SelectMany(edge => edge.Tessellate())
                select vertex).Distinct(new XYZComparer(1e-05)).ToList();
        Plane plane = Plane.CreateByNormalAndOrigin(normal, XYZ.Zero);
        // The frame uses the plane's axes as its basis, so its inverse gives coordinates whose Z
        // is the height along the normal.
        Transform frame = Transform.Identity;
        frame.Origin = plane.Origin;
        frame.BasisX = plane.XVec;
        frame.BasisY = plane.YVec;
        frame.BasisZ = plane.Normal;
        // The vertex lowest along the normal becomes the origin, so the plane touches the solid on
        // its far side from the normal.
        return (from vertex in vertices
                select
                (
                    vertex,
                    frame.Inverse.OfPoint(vertex))
                into pair
                orderby pair.Item2.Z
                select pair)
            .FirstOrDefault().Item1;
    }


    private XYZ GetProjectionDirection()
    {
        XYZ direction = activeView.ViewDirection;
        // A near-horizontal view direction (|Z| ≤ 0.1, as in sections) is used as is. A steeper
        // one, such as a 3D view with Z = 0.5 or a plan, falls back to world Z.
        return Math.Abs(direction.Z) <= 0.1 ? direction : Transform.Identity.BasisZ;
    }


    private void SetDocument(Document doc)
    {
        document = doc;
        activeView = doc.ActiveView;
    }


    private BoundingBoxXYZ GetCommonBox(IList<Element> elements)
    {
        return document.GetElementsCommonBox(elements);
    }


    private Solid CreateBoxSolid(BoundingBoxXYZ box)
    {
        // The box is grown by 1 unit on every side. The profile sits at Min.Z - 1, and the height
        // of span + 2 reaches Max.Z + 1.
        var p1 = new XYZ(box.Min.X - 1.0, box.Min.Y - 1.0, box.Min.Z - 1.0);
        var p2 = new XYZ(box.Max.X + 1.0, box.Min.Y - 1.0, box.Min.Z - 1.0);
        var p3 = new XYZ(box.Max.X + 1.0, box.Max.Y + 1.0, box.Min.Z - 1.0);
        var p4 = new XYZ(box.Min.X - 1.0, box.Max.Y + 1.0, box.Min.Z - 1.0);
        Line side1 = Line.CreateBound(p1, p2);
        Line side2 = Line.CreateBound(p2, p3);
        Line side3 = Line.CreateBound(p3, p4);
        Line side4 = Line.CreateBound(p4, p1);
        var profile = new List<Curve>();
        profile.Add(side1);
        profile.Add(side2);
        profile.Add(side3);
        profile.Add(side4);
        double height = box.Max.Z - box.Min.Z + 2;
        CurveLoop loop = CurveLoop.Create(profile);
        // The extrusion is built in the box's own coordinates and then placed by the box
        // transform.
        return SolidUtils.CreateTransformed(GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop>
        {
            loop
        }, XYZ.BasisZ, height), box.Transform);
    }


    private bool IsAlive(ElementId id)
    {
        return id != null && !Equals(id, ElementId.InvalidElementId) && document.GetElement(id)?.IsValidObject == true;
    }
}
