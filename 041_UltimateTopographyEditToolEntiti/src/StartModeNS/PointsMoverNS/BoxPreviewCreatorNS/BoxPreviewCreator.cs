/*
 * Builds a two-part wireframe preview of a box around either Revit elements or topography points:
 * a fixed outline at the starting position and a copy that MovePreview shifts. CreatePreview must
 * run first. It stores the document and active view, turns the enlarged box into a solid, and
 * takes the solid's outline as seen along a chosen normal. The same plane is handed to the plane
 * manager, and the styled curves become two direct shapes. Reset deletes whichever of the two
 * shapes still exist.
 */
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.BoundingBoxExtensionsNS;
using UltimateTopographyEditTool.Common.Compareres;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsMoverNS.PointMovePlaneManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.StartModeNS.PointsMoverNS.BoxPreviewCreatorNS;

internal class BoxPreviewCreator : IBoxPreviewCreator
{
    private readonly IPointMovePlaneManager _pointMovePlaneManager;
    /// <summary>
    /// Margin added on every side. The topography path adds it twice: points spanning X 0..10 give
    /// a box of -1..11, and the solid then spans -2..12.
    /// </summary>
    private const double BoundingBoxExtension = 1;
    private Document _doc;
    private View _view;
    private ElementId _iniShapeId;
    private ElementId _moveShapeId;
    /// <summary>
    /// Clones that are never reassigned after creation, so each move is measured from the original
    /// position and moves do not add up.
    /// </summary>
    private IList<Curve> _curves;

    public BoxPreviewCreator(IPointMovePlaneManager pointMovePlaneManager)
    {
        _pointMovePlaneManager = pointMovePlaneManager;
    }

    public void CreatePreview(Document doc, IList<Element> elements)
    {
        InitiateVariables(doc);
        BoundingBoxXYZ bBox = GetBoundingBox(elements);
        IList<Curve> curves = GetCurves(bBox);

        SetStyleToCurves(curves);

        _iniShapeId = IoCContainer.DirectShapeCreator.Create(curves.Cast<GeometryObject>().ToList());
        // Cloned so the moving shape is built from its own curve objects, separate from those
        // passed for the fixed shape.
        List<Curve> curves1 = curves.Select(s => s.Clone()).ToList();
        _curves = curves1;

        _moveShapeId = IoCContainer.DirectShapeCreator.Create(curves1.Cast<GeometryObject>().ToList());
    }

    public void MovePreview(XYZ firstPoint, XYZ secondPoint)
    {
        // For example, a first point of (0,0,0) and a second point of (3,4,0) place the copy 3
        // right and 4 up from where it was created.
        XYZ moveVector = secondPoint - firstPoint;
        Transform transform = Transform.CreateTranslation(moveVector);
        List<Curve> curves = _curves
            .Select(s => s.CreateTransformed(transform))
            .ToList();

        // Requires CreatePreview to have set _doc. If the moving shape is gone, for example after
        // Reset, the call does nothing.
        if (_doc.GetElement(_moveShapeId) is not DirectShape directShape)
            return;

        directShape.SetShape(curves.Cast<GeometryObject>().ToList());
    }

    public void Reset()
    {
        // IsValid checks the id before it touches _doc, so Reset can run before CreatePreview or
        // twice without error.
        if (IsValid(_iniShapeId))
            _doc.Delete(_iniShapeId);

        if (IsValid(_moveShapeId))
            _doc.Delete(_moveShapeId);
    }

    /// <summary>
    /// Both entries are null until CreatePreview has run.
    /// </summary>
    public IList<ElementId> GetDirShapeIds()
    {
        return new List<ElementId>()
        {
            _iniShapeId,
            _moveShapeId,
        };
    }

    public void CreatePreview(Document doc, IList<IHighlightElement> topoElements)
    {
        InitiateVariables(doc);
        BoundingBoxXYZ bBox = GetBoundingBox(topoElements);
        IList<Curve> curves = GetCurves(bBox);

        SetStyleToCurves(curves);

        _iniShapeId = IoCContainer.DirectShapeCreator.Create(curves.Cast<GeometryObject>().ToList());
        List<Curve> curves1 = curves.Select(s => s.Clone()).ToList();
        _curves = curves1;

        _moveShapeId = IoCContainer.DirectShapeCreator.Create(curves1.Cast<GeometryObject>().ToList());
    }

    private BoundingBoxXYZ GetBoundingBox(IList<IHighlightElement> topoElements)
    {
        // An empty point list makes Min and Max throw InvalidOperationException.
        List<XYZ> points = topoElements
            .SelectMany(s => s.GetTopoPoints())
            .Select(s => s.XYZPoint)
            .ToList();
        double minX = points.Min(p => p.X) - BoundingBoxExtension;
        double minY = points.Min(p => p.Y) - BoundingBoxExtension;
        double minZ = points.Min(p => p.Z) - BoundingBoxExtension;

        double maxX = points.Max(p => p.X) + BoundingBoxExtension;
        double maxY = points.Max(p => p.Y) + BoundingBoxExtension;
        double maxZ = points.Max(p => p.Z) + BoundingBoxExtension;

        return new BoundingBoxXYZ()
        {
            Min = new XYZ(minX, minY, minZ),
            Max = new XYZ(maxX, maxY, maxZ),
        };
    }


    private void SetStyleToCurves(IList<Curve> curves)
    {
        IoCContainer.InterfaceManager.SetLineStyle(curves, InnerLineStyle.BoundBoxForMovePoints);
    }

    private IList<Curve> GetCurves(BoundingBoxXYZ bBox)
    {
        Solid solid = CreateSolidFromBoundingBox(bBox);
        XYZ normal = GetNormal();
        XYZ origin = GetOrigin(solid, normal);
        // The plane manager receives the same normal and origin, so it holds the plane the outline
        // lies on.
        _pointMovePlaneManager.CreatePlane(normal, origin);
        Plane plane = CreatePlane(normal, origin);
        return GetCurvesFromExterusionAnalyser(solid, plane);
    }

    private IList<Curve> GetCurvesFromExterusionAnalyser(Solid solid, Plane plane)
    {
        // Projects the solid along the normal onto the plane. With a vertical normal, the base is
        // the box's plan rectangle.
        ExtrusionAnalyzer extr = ExtrusionAnalyzer.Create(solid, plane, plane.Normal);
        return extr
            .GetExtrusionBase()
            .GetEdgesAsCurveLoops()
            .SelectMany(s => s.ToList())
            .ToList();
    }


    private Plane CreatePlane(XYZ normal, XYZ origin)
    {
        return Plane.CreateByNormalAndOrigin(normal, origin);
    }

    private XYZ GetOrigin(Solid solid, XYZ normal)
    {
        // Deduplicated tessellation points of all edges, which for a box are its corners.
        List<XYZ> points = solid
            .Edges.Cast<Edge>()
            .SelectMany(s => s.Tessellate())
            .Distinct(new XYZComparer())
            .ToList();

        // The inverse of this transform maps model points into plane coordinates, where Z is the
        // distance along the normal.
        Plane xyPlane = Plane.CreateByNormalAndOrigin(normal, XYZ.Zero);
        Transform tr = Transform.Identity;
        tr.Origin = xyPlane.Origin;
        tr.BasisX = xyPlane.XVec;
        tr.BasisY = xyPlane.YVec;
        tr.BasisZ = xyPlane.Normal;

        // Picks the box corner lowest along the normal, its Z in plane coordinates. This fixes the
        // plane origin at one side of the box. If there are no points, FirstOrDefault gives a
        // default tuple, and its initial value is null.
        return points
            .Select(s => (initial: s, axis: tr.Inverse.OfPoint(s)))
            .OrderBy(s => s.axis.Z)
            .FirstOrDefault().initial;
    }

    private XYZ GetNormal()
    {
        // Any view direction with a vertical component above 0.001 becomes world Z. For example,
        // (0.5,0.5,0.7) becomes (0,0,1), while an elevation's (0,-1,0) is kept.
        XYZ normal = _view.ViewDirection;

        if (Math.Abs(normal.Z) > 0.001)
            normal = XYZ.BasisZ;

        return normal;
    }

    /// <summary>
    /// Must run before the rest of the setup, because GetBoundingBox(elements) reads _doc and
    /// GetNormal reads _view.
    /// </summary>
    private void InitiateVariables(Document doc)
    {
        _doc = doc;
        _view = doc.ActiveView;
    }

    private BoundingBoxXYZ GetBoundingBox(IList<Element> elements)
    {
        return BoundingBoxExtensions.GetElementsCommonBox(_doc, elements);
    }

    private Solid CreateSolidFromBoundingBox(BoundingBoxXYZ bbox)
    {
        // Bottom rectangle of the enlarged box, built in the box's local coordinates.
        XYZ p1 = new XYZ(bbox.Min.X - BoundingBoxExtension, bbox.Min.Y - BoundingBoxExtension, bbox.Min.Z - BoundingBoxExtension);
        XYZ p2 = new XYZ(bbox.Max.X + BoundingBoxExtension, bbox.Min.Y - BoundingBoxExtension, bbox.Min.Z - BoundingBoxExtension);
        XYZ p3 = new XYZ(bbox.Max.X + BoundingBoxExtension, bbox.Max.Y + BoundingBoxExtension, bbox.Min.Z - BoundingBoxExtension);
        XYZ p4 = new XYZ(bbox.Min.X - BoundingBoxExtension, bbox.Max.Y + BoundingBoxExtension, bbox.Min.Z - BoundingBoxExtension);

        Line l1 = Line.CreateBound(p1, p2);
        Line l2 = Line.CreateBound(p2, p3);
        Line l3 = Line.CreateBound(p3, p4);
        Line l4 = Line.CreateBound(p4, p1);

        List<Curve> curves = new List<Curve>();
        curves.Add(l1);
        curves.Add(l2);
        curves.Add(l3);
        curves.Add(l4);

        // Covers the box height plus a margin below and above. For a box with Z 0..5, the base
        // sits at -1 and the height is 7, so the top reaches 6.
        double height = bbox.Max.Z - bbox.Min.Z + (BoundingBoxExtension + BoundingBoxExtension);
        CurveLoop loop = CurveLoop.Create(curves);
        Solid extrusion = GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { loop }, XYZ.BasisZ, height);

        // Moves the local-coordinate solid into model space using the box's own transform.
        return SolidUtils.CreateTransformed(extrusion, bbox.Transform);
    }

    /// <summary>
    /// True only for a non-null, non-invalid id whose element still exists in _doc and is a valid
    /// object.
    /// </summary>
    private bool IsValid(ElementId id)
    {
        if (id != null)
        {
            if (!id.Equals(ElementId.InvalidElementId))
            {
                Element element = _doc.GetElement(id);
                return element?.IsValidObject ?? false;
            }
        }
        return false;
    }
}
