/*
 * Builds a Revit preview of a padded box around chosen elements or topography points as two
 * DirectShapes: a fixed outline and a movable copy. CreatePreview takes a bounding box and
 * extrudes it into a solid. It picks a projection plane from the active view, registers that plane
 * with the plane manager, and keeps the outline of the solid's base on that plane. MovePreview
 * shifts the stored copy of that outline between two points and writes it into the movable shape,
 * and Reset deletes both shapes. CreatePreview must run first, because it sets the document, view,
 * curves and shape ids that the other methods read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.BoundingBoxExtensionsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;
using UltimateTopographyEditTool.Common.Compareres;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsMoverNS.PointMovePlaneManagerNS;

namespace UltimateTopographyEditTool.Entities.StartModeNS.PointsMoverNS.BoxPreviewCreatorNS;

internal class BoxPreviewCreator: IBoxPreviewCreator
{
    private readonly IPointMovePlaneManager _pointMovePlaneManager;
    private Document _doc;
    private View _view;
    /// <summary>
    /// Padding added on every side of the box. Topography points get it twice, once in
    /// GetBoundingBox and again in CreateSolidFromBoundingBox, so points spanning X 0..10 give a
    /// solid spanning X -2..12.
    /// </summary>
    private const double BoundingBoxExtension = 1.0;

    private ElementId _iniShapeId;
    private ElementId _moveShapeId;

    /// <summary>
    /// Cloned outline curves at their starting position. MovePreview always transforms these and
    /// never the last moved result, so each move is measured from the start and moves do not add
    /// up.
    /// </summary>
    private IList<Curve> _curves;

    public BoxPreviewCreator(IPointMovePlaneManager pointMovePlaneManager)
    {
        _pointMovePlaneManager = pointMovePlaneManager;
    }
    
    public void CreatePreview(Document doc, IList<Element> elements)
    {
        InitiateVariables(doc);
        var bBox = GetBoundingBox(elements);
        var curves = GetCurves(bBox);
        _iniShapeId = IoCContainer.DirectShapeCreator.Create(curves.Cast<GeometryObject>().ToList());
        SetStyleToCurves(curves);

        var moveCurves = curves.Select(s => s.Clone()).ToList();
        _curves = moveCurves;
        _moveShapeId = IoCContainer.DirectShapeCreator.Create(moveCurves.Cast<GeometryObject>().ToList());
    }

    /// <summary>
    /// Same flow as the element overload, except that the box comes from the highlighted elements'
    /// topography points.
    /// </summary>
    public void CreatePreview(Document doc, IList<IHighlightElement> topoElements)
    {
        InitiateVariables(doc);
        var bBox = GetBoundingBox(topoElements);
        var curves = GetCurves(bBox);
        _iniShapeId = IoCContainer.DirectShapeCreator.Create(curves.Cast<GeometryObject>().ToList());
        SetStyleToCurves(curves);

        var moveCurves = curves.Select(s => s.Clone()).ToList();
        _moveShapeId = IoCContainer.DirectShapeCreator.Create(moveCurves.Cast<GeometryObject>().ToList());
        _curves = moveCurves;
    }
    
    private BoundingBoxXYZ GetBoundingBox(IList<IHighlightElement> topoElements)
        {
            // If no points are collected, LINQ Min and Max on an empty sequence throw
            // InvalidOperationException.
            var topoPoints =topoElements.SelectMany(s=>s.GetTopoPoints()).Select(s=>s.XYZPoint).ToList();
            var minX=topoPoints.Min(p=>p.X)-BoundingBoxExtension;
            var minY=topoPoints.Min(p=>p.Y)-BoundingBoxExtension;
            var minZ=topoPoints.Min(p=>p.Z)-BoundingBoxExtension;
            var maxX=topoPoints.Max(p=>p.X)+BoundingBoxExtension;
            var maxY=topoPoints.Max(p=>p.Y)+BoundingBoxExtension;
            var maxZ=topoPoints.Max(p=>p.Z)+BoundingBoxExtension;
            return new()
            {
                Min = new(minX, minY, minZ),
                Max = new(maxX, maxY, maxZ)
            };
        }
    
    public void MovePreview(XYZ firstPoint, XYZ secondPoint)
    {
        var vector = secondPoint - firstPoint;
        var transform = Transform.CreateTranslation(vector);
        var newCurves = _curves.Select(s => s.CreateTransformed(transform)).ToList();
        // If the movable shape no longer resolves to a DirectShape, the move is silently skipped.
        if (_doc.GetElement(_moveShapeId) is not DirectShape directShape)
        {
            return;
        }
        directShape.SetShape(newCurves.Cast<GeometryObject>().ToList());
    }
    private void SetStyleToCurves(IList<Curve> curves)
    {
        UltimateTopographyEditTool.IoC.IoCContainer.InterfaceManager.SetLineStyle(curves, InnerLineStyle.Preview);
    }
    private IList<Curve> GetCurves(BoundingBoxXYZ bBox)
    {
        var solid=CreateSolidFromBoundingBox(bBox);
        var normal = GetNormal();
        var origin = GetOrigin(solid, normal);
        var plane = CreatePlane(normal, origin);
        // The plane manager gets the same normal and origin that are used for the outline, so
        // later point moves stay in the previewed plane.
        _pointMovePlaneManager.CreatePlane(normal,origin);
        return GetCurvesFromExterusionAnalyser(solid, plane);
    }
    
    private IList<Curve> GetCurvesFromExterusionAnalyser(Solid solid, Plane plane)
    {
        // Projects the solid along the plane normal, and its extrusion base gives the silhouette
        // loops. The curves of all loops are flattened into one list.
        var explorer = ExtrusionAnalyzer.Create(solid, plane, plane.Normal);
        var curveLoops=explorer.GetExtrusionBase().GetEdgesAsCurveLoops();
        return curveLoops.SelectMany(s=>s.ToList())
            .ToList();
    }
    private Plane CreatePlane(XYZ normal, XYZ origin)
    {
        return Plane.CreateByNormalAndOrigin(normal, origin);
    }
    private XYZ GetOrigin(Solid solid,XYZ normal)
    {
        // Tessellated edge points are deduplicated with a tolerance comparer before the lowest
        // point is chosen.
        var points = solid.Edges
            .Cast<Edge>()
            .SelectMany(s=> s.Tessellate())
            .Distinct(new XYZComparer(5))
            .ToList();
        // This frame has its Z axis on the normal and its origin at zero, so the inverse-mapped Z
        // of a point equals its dot product with the normal.
        var plane = Plane.CreateByNormalAndOrigin(normal, XYZ.Zero);
        var transform = Transform.Identity;
        
        transform.Origin = plane.Origin;
        transform.BasisX = plane.XVec;
        transform.BasisY = plane.YVec;
        transform.BasisZ = plane.Normal;
        
        // Picks the point with the smallest component along the normal. With normal BasisZ, this
        // is a corner on the solid's bottom face.
        var origin = points.Select(s => (Origin: s, ProjectionPoint:transform.Inverse.OfPoint(s)))
            .OrderBy(s=> s.ProjectionPoint.Z)
            .FirstOrDefault()
            .Origin;
        return origin;
    }
    
    private XYZ GetNormal()
    {
        var viewDir=_view.ViewDirection;
        // Any nonzero Z in the view direction, as in plan or tilted 3D views, gives a horizontal
        // plane. Only views whose direction has exactly zero Z use the view direction itself, e.g.
        // (0,-1,0) stays (0,-1,0).
        if(Math.Abs(viewDir.Z)>0.0)
            return XYZ.BasisZ;
        return viewDir;
    }
    
    private void InitiateVariables(Document doc)
    {
        _doc = doc;
        _view = doc.ActiveView;
    }
    private BoundingBoxXYZ GetBoundingBox(IList<Element> elements)
    {
        return _doc.GetElementsCommonBox(elements);
    }
    
    /// <summary>
    /// The solid is built in the box's local coordinates, then mapped by bbox.Transform into model
    /// space.
    /// </summary>
    private Solid CreateSolidFromBoundingBox(BoundingBoxXYZ bbox)
    {
        // Define the points for the rectangle
        var minPoint = new XYZ(bbox.Min.X - BoundingBoxExtension, bbox.Min.Y - BoundingBoxExtension,
            bbox.Min.Z-BoundingBoxExtension);
        var point2 = new XYZ(bbox.Max.X + BoundingBoxExtension, bbox.Min.Y-BoundingBoxExtension,
            bbox.Min.Z-BoundingBoxExtension);
        var point3 = new XYZ((bbox.Max.X + BoundingBoxExtension),
            (bbox.Max.Y + BoundingBoxExtension), bbox.Min.Z-BoundingBoxExtension);
        var point4 = new XYZ((bbox.Min.X - BoundingBoxExtension),
            (bbox.Max.Y + BoundingBoxExtension), bbox.Min.Z-BoundingBoxExtension);

        // Create lines between the points to form a rectangle
        var line1 = Line.CreateBound(minPoint, point2);
        var line2 = Line.CreateBound(point2, point3);
        var line3 = Line.CreateBound(point3, point4);
        var line4 = Line.CreateBound(point4, minPoint);

        // Create a closed curve loop
        var curves = new List<Curve>();
        curves.Add(line1);
        curves.Add(line2);
        curves.Add(line3);
        curves.Add(line4);

        // Define the height of the extrusion
        var height = bbox.Max.Z - bbox.Min.Z+BoundingBoxExtension*2.0;
        var profile = CurveLoop.Create(curves);

        // Extrude the profile to create the solid in the Z direction
        var solid = GeometryCreationUtilities.CreateExtrusionGeometry(
            new List<CurveLoop> { profile }, XYZ.BasisZ, height);
        var transformedSolid = SolidUtils.CreateTransformed(solid, bbox.Transform);
        return transformedSolid;
    }
    /// <summary>
    /// Returns false for a null id, for InvalidElementId, when the document has no such element, or
    /// when the element object is no longer valid.
    /// </summary>
    private bool IsValid(ElementId id)
    {
        switch (id!=null)
        {
            case true:
                switch (!id.Equals(ElementId.InvalidElementId))
                {
                    case true:
                        var element = _doc.GetElement(id);
                        if (element == null)
                        {
                            return false;
                        }
                        return element.IsValidObject;
                }
                break;
        }
        return false;
    }
    
    /// <summary>
    /// Deletes only shapes whose ids still resolve, so calling it again after the shapes are gone
    /// does nothing. Revit's Document.Delete needs an open transaction.
    /// </summary>
    public void Reset()
    {
        switch (IsValid(_iniShapeId))
        {
            case true:
                _doc.Delete(_iniShapeId);
                break;
        }

        switch (IsValid(_moveShapeId))
        {
            case true:
                _doc.Delete(_moveShapeId);
                break;
        }
    }

    /// <summary>
    /// Returns the fixed shape id first and the movable one second. Before CreatePreview runs, both
    /// are null.
    /// </summary>
    public IList<ElementId> GetDirShapeIds()
    {
        return new List<ElementId>()
        {_iniShapeId, _moveShapeId};
    }
}
