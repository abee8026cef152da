/*
 * Builds, at construction, a box-shaped solid around the geometry of the element that a reference
 * points to. When the reference goes through a link instance, the element is taken from inside the
 * linked model. The box comes from the geometry's bounding box and is extruded up from its bottom
 * face. It is then placed with the link's total transform, or with the identity when there is no
 * link.
 */
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ReferenceSolidBuilder {
    private readonly Reference reference;
    private readonly Document document;
    private readonly Solid solid;
    private ElementId elementId;
    public ReferenceSolidBuilder(Document document, Reference reference) {
        this.reference = reference;
        this.document = document;
        // The document and the reference must be assigned before this call, because BuildSolid
        // reads both of them.
        solid = BuildSolid();
    }
    public Reference GetReference() {
        return reference;
    }
    public ElementId GetElementId() {
        return elementId;
    }
    private Solid BuildSolid() {
        BoundingBoxXYZ box = GetBoundingBox();
        Transform transform = GetTransform();
        box.Transform = transform;
        return CreateBoxSolid(box);
    }
    private Solid CreateBoxSolid(BoundingBoxXYZ box) {
        XYZ first = new XYZ(box.Min.X, box.Min.Y, box.Min.Z);
        XYZ second = new XYZ(box.Max.X, box.Min.Y, box.Min.Z);
        XYZ third = new XYZ(box.Max.X, box.Max.Y, box.Min.Z);
        XYZ fourth = new XYZ(box.Min.X, box.Max.Y, box.Min.Z);
        Line firstEdge = Line.CreateBound(first, second);
        Line secondEdge = Line.CreateBound(second, third);
        Line thirdEdge = Line.CreateBound(third, fourth);
        Line fourthEdge = Line.CreateBound(fourth, first);
        System.Collections.Generic.List<Curve> curves = new System.Collections.Generic.List<Curve>();
        curves.Add(firstEdge);
        curves.Add(secondEdge);
        curves.Add(thirdEdge);
        curves.Add(fourthEdge);
        // The height is the box's Z extent plus a small fixed constant, so a box from Z 10 to Z 12
        // gives 2 plus that constant.
        double height = box.Max.Z - box.Min.Z + 0.0032808398950131233;
        CurveLoop loop = CurveLoop.Create(curves);
        // The rectangle at Min.Z is extruded along +Z in untransformed coordinates, and only the
        // finished solid is moved by box.Transform.
        return SolidUtils.CreateTransformed(GeometryCreationUtilities.CreateExtrusionGeometry(new System.Collections.Generic.List<CurveLoop> { loop }, XYZ.BasisZ, height), box.Transform);
    }
    private Transform GetTransform() {
        if (document.GetElement(GetReference()) is RevitLinkInstance linkInstance) {
            return linkInstance.GetTotalTransform();
        }
        return Transform.Identity;
    }
    private BoundingBoxXYZ GetBoundingBox() {
        Element element = document.GetElement(GetReference());
        if (element is RevitLinkInstance linkInstance)
            return linkInstance.GetLinkDocument().GetElement(GetReference().LinkedElementId).get_Geometry(new Options()).GetBoundingBox();
        return element.get_Geometry(new Options()).GetBoundingBox();
    }
}
