/*
 * Wraps one Revit face and its instance transform as a selectable area for adding topography
 * points. The constructor triangulates the face once, turns the mesh into solids, moves them into
 * model coordinates and lifts them 10 units along the transformed normal taken at UV zero.
 * Highlight creates a DirectShape from those cached solids and marks it, stores the current
 * add-face properties, then rebuilds the topo points. Those points come from a triangulation of
 * the face at the chosen density, shifted in Z by the chosen offset and then transformed. Because
 * Highlight creates elements, it needs an open Revit transaction.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.DTO;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsFactoryNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.AddFaceMarkStorageNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.FacesAdderNS.SubAreaNS;

internal class HostObjectSubArea : ISubArea
{
    private readonly Document _doc;
    private readonly Face _face;
    private readonly Transform _transform;
    private readonly IList<Solid> _solids;
    private ElementId _dirShapeId;
    private IList<ITopoPoint> _topoPoints;
    private readonly GeometryObject _geomObject;
    private AddFaceProperties _lastProperties;
    private readonly ITopoPointsFactory _topoPointsFactory;

    public HostObjectSubArea(Document doc, Face face, Transform transform) {
        _doc = doc;
        _face = face;
        _transform = transform;
        _geomObject = face;
        // The preview solids are built only here, so every later Highlight reuses the same
        // geometry whatever the current properties are.
        _solids = CreateSolidFromFace();
        _dirShapeId = ElementId.InvalidElementId;
        _topoPointsFactory = IoCContainer.ResolveMain<ITopoPointsFactory>();
        _topoPoints = new List<ITopoPoint>();
    }

    private IList<Solid> CreateSolidFromFace() {
        Mesh simpleMesh = _face.Triangulate();
        IList<Solid> solids = GetSolids(simpleMesh);
        IList<Solid> offsetSolids = TransformSolids(solids);
        // The solids are transformed before they are offset, because GetOffsetDirection also
        // applies _transform to the normal, so both moves happen in model coordinates.
        return OffsetSolidsVertical(offsetSolids);
    }

    private IList<Solid> TransformSolids(IList<Solid> solids) {
        return solids
            .Select(s => SolidUtils.CreateTransformed(s, _transform))
            .ToList();
    }

    private IList<Solid> OffsetSolidsVertical(IList<Solid> solids) {
        XYZ offsetDirection = GetOffsetDirection();
        // For example, a transformed normal of (0,0,1) gives a translation of (0,0,10).
        Transform transform = Transform.CreateTranslation(offsetDirection * 10);
        return solids.Select(s => SolidUtils.CreateTransformed(s, transform)).ToList();
    }

    private XYZ GetOffsetDirection() {
        return _transform.OfVector(_face.ComputeNormal(UV.Zero));
    }

    private IList<Solid> GetSolids(GeometryObject geometryObject) {
        if (geometryObject is Solid solid)
            return new List<Solid> { solid };
        // A face always triangulates to a Mesh, so this branch is the one the constructor uses.
        // Any other type returns an empty list, and the preview shape then gets no geometry.
        if (geometryObject is Mesh mesh)
            return IoCContainer.MeshToSolidCreator.Create(mesh);

        return new List<Solid>();
    }

    public bool IsHighlighted() {
        return IsValid();
    }

    private bool IsValid() {
        // Both tests are needed: the id must have been set, and the element must still exist in
        // the document, for example after it was deleted or undone.
        return !_dirShapeId.Equals(ElementId.InvalidElementId)
               && _doc.GetElement(_dirShapeId) is { IsValidObject: true };
    }

    public void Highlight() {
        AddFaceProperties currentProperties = GetCurrentProperties();
        // CreateNew replaces _dirShapeId before the highlighting settings are applied, so those
        // settings target the new shape. Any earlier preview shape is not removed here.
        RecreateDirShape();
        _lastProperties = currentProperties;
        RecreateTopoPoints(currentProperties);
    }

    private AddFaceProperties GetCurrentProperties() {
        return IoCContainer.ViewModelManager.GetAddFaceProperties();
    }

    private void RecreateDirShape() {
        DirectShape newDirShape = CreateNew();
        IoCContainer.InterfaceManager.SetHighlightingSettings(_dirShapeId);
        newDirShape.SetShape(_solids.Cast<GeometryObject>().ToList());
        IoCContainer.ResolveMain<IAddFaceMarkStorage>().Mark(newDirShape);
    }

    private DirectShape CreateNew() {
        DirectShape directShape = DirectShape.CreateElement(_doc, new ElementId(BuiltInCategory.OST_GenericModel));
        IoCContainer.MarkStorage.Set(directShape);
        _dirShapeId = directShape.Id;
        return directShape;
    }

    private void RecreateTopoPoints(AddFaceProperties properties) {
        _topoPoints = CreateTopoPoints(properties);
        HighlightTopoPoints();
    }

    private void HighlightTopoPoints() {
        foreach (ITopoPoint topoPoint in _topoPoints) {
            topoPoint.Highlight();
        }
    }

    private IList<ITopoPoint> CreateTopoPoints(AddFaceProperties properties) {
        IList<XYZ> points = GetGeomPoints(properties);

        return TransformPoints(points)
            .Select(s => _topoPointsFactory.GetTopoPoint(_doc, s))
            .ToList();
    }

    private IList<XYZ> TransformPoints(IList<XYZ> points) {
        return points.Select(_transform.OfPoint).ToList();
    }

    private IList<XYZ> GetGeomPoints(AddFaceProperties properties) {
        // The offset is applied in the face's own coordinates, before TransformPoints. For
        // example, Offset 2 moves vertex (1,1,5) to (1,1,7), and only then is it mapped into the
        // model.
        Transform transform = Transform.CreateTranslation(XYZ.BasisZ * properties.Offset);
        return _face
            .Triangulate(properties.Density)
            .Vertices
            .Select(s => MovePoints(s, transform))
            .ToList();
    }

    private XYZ MovePoints(XYZ xyz, Transform transform) {
        return transform.OfPoint(xyz);
    }

    public IList<ITopoPoint> GetTopoPoints() {
        return _topoPoints;
    }

    public ElementId GetDirShapeElemId() {
        return _dirShapeId;
    }

    public bool IsPointInside(XYZ point) {
        // The point is taken back into face coordinates. A null projection counts as outside.
        // Otherwise the point is inside only if it lies within 1e-6 of its projection onto the
        // face.
        XYZ transformedPoint = _transform.Inverse.OfPoint(point);
        IntersectionResult intersectionResult = _face.Project(transformedPoint);
        if (intersectionResult == null) {
            return false;
        }

        return intersectionResult.XYZPoint.DistanceTo(transformedPoint) < 0.000001;
    }

    public bool IsPreviewDirectShapeEqual(ElementId referenceElementId) {
        return _dirShapeId.Equals(referenceElementId);
    }

    public bool AreGeomObjectEqual(GeometryObject geomObject) {
        // This uses reference equality, so only the same Face instance that was passed in matches.
        return _geomObject == geomObject;
    }
}
