/*
 * Builds and manages a temporary preview of one picked floor-like surface. The constructor
 * resolves the referenced element, in the host or a linked model, and turns it into solids in host
 * coordinates. Topography is simplified into solids, and host objects contribute their top or
 * bottom faces as triangulated meshes. Show places those solids as a direct shape, nudges it off
 * the face and highlights it, and Hide deletes it again. The caller is expected to run both inside
 * an open transaction.
 */
namespace ExportLandXmlIoC; // the export's own classes: other parts hold global classes of the same names
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using static NordeZa.GeometryTools.MeshTools;
using static NordeZa.TopographyTools.TopoAnalyseTools;

internal sealed class FloorElement : PickItem
{
    private readonly SurfaceReference _surfaceReference;
    private bool _isShown;
    /// <summary>
    /// Computed once in the constructor and reused by every Show, so later model edits are not
    /// reflected in the preview.
    /// </summary>
    private IList<GeometryObject> _geometry;
    private Document _doc;
    /// <summary>
    /// Id of the direct shape from the last Show; it stays null until Show first runs, which Hide
    /// checks for.
    /// </summary>
    private ElementId _shapeId;
    private FloorFace _floorFace;
    private readonly int _id;

    /// <summary>
    /// _doc must be assigned before CreateGeometry runs, because GetElement and GetTransform read
    /// it.
    /// </summary>
    internal FloorElement(Document doc, SurfaceReference surfaceReference)
    {
        _id = IdCounter.Next();
        _surfaceReference = surfaceReference;
        SetShown(false);
        _doc = doc;
        _floorFace = surfaceReference.GetFloorFace();
        _geometry = CreateGeometry(surfaceReference);
    }

    public SurfaceReference SurfaceReference => _surfaceReference;

    public bool IsShown => _isShown;

    private void SetShown(bool isShown)
    {
        _isShown = isShown;
    }

    /// <summary>
    /// Resolves the element and its link transform from the reference, then dispatches on the
    /// element type.
    /// </summary>
    private IList<GeometryObject> CreateGeometry(SurfaceReference surfaceReference)
    {
        Element element = GetElement(surfaceReference);
        Transform transform = GetTransform(surfaceReference);
        return CreateGeometry(element, transform, surfaceReference.GetFloorFace());
    }

    /// <summary>
    /// Element types other than topography and host objects yield an empty list, which makes
    /// HasGeometry return false and leaves Show with nothing to draw.
    /// </summary>
    private IList<GeometryObject> CreateGeometry(Element element, Transform transform, FloorFace floorFace)
    {
        if (element is TopographySurface topographySurface)
            return CreateTopographyGeometry(topographySurface, transform);

        if (element is HostObject hostObject)
            return CreateHostGeometry(hostObject, transform, floorFace);

        return new List<GeometryObject>();
    }

    /// <summary>
    /// Each selected face is triangulated, each mesh becomes solids, and the solids are moved from
    /// link coordinates into the host model.
    /// </summary>
    private IList<GeometryObject> CreateHostGeometry(HostObject hostObject, Transform transform, FloorFace floorFace)
    {
        return GetHostFaces(hostObject, floorFace)
            .Select(x => x.Triangulate())
            .SelectMany(x => ConvertMesh(x, transform))
            .ToList();
    }

    private IList<Face> GetHostFaces(HostObject hostObject, FloorFace floorFace)
    {
        // Any face choice other than Top falls back to the bottom faces.
        var faceReferences = floorFace.Equals(FloorFace.Top)
            ? HostObjectUtils.GetTopFaces(hostObject)
            : HostObjectUtils.GetBottomFaces(hostObject);

        return faceReferences
            .Select(x => hostObject.GetGeometryObjectFromReference(x))
            .Where(x => x is Face)
            .Cast<Face>()
            .ToList();
    }

    private IList<GeometryObject> CreateTopographyGeometry(TopographySurface topographySurface, Transform transform)
    {
        IList<Solid> solids = GetTopographySolids(topographySurface);
        return TransformSolids(solids, transform);
    }

    private IList<GeometryObject> ConvertMesh(Mesh mesh, Transform transform)
    {
        // A face whose triangulation produced no mesh adds nothing instead of throwing.
        if (mesh == null)
            return new List<GeometryObject>();

        IList<Solid> solids = MeshToSolidCreator.Create(mesh, false);
        return TransformSolids(solids, transform);
    }

    private IList<GeometryObject> TransformSolids(IList<Solid> solids, Transform transform)
    {
        // CreateTransformed returns new solids, so the source geometry is left unchanged.
        return solids
            .Select(x => SolidUtils.CreateTransformed(x, transform))
            .Cast<GeometryObject>()
            .ToList();
    }

    private IList<Solid> GetTopographySolids(TopographySurface topographySurface)
    {
        var meshes = topographySurface.get_Geometry(new Options()).OfType<Mesh>().ToList();
        // Topography without mesh geometry produces no solids.
        if (!CollectionChecks.HasElements(meshes))
            return new List<Solid>();

        return meshes.SelectMany(x => SimplifyToSolids(topographySurface)).ToList();
    }

    private IList<Solid> SimplifyToSolids(TopographySurface topographySurface)
    {
        GeometryObject simplified = TopoSimplifier.Simplify(topographySurface, 2000);

        if (simplified is Mesh mesh)
            return MeshToSolidCreator.Create(mesh, false);

        // The simplifier can return either a mesh or a solid; any other result is treated as
        // empty.
        if (simplified is Solid solid)
            return new List<Solid>() { solid };

        return new List<Solid>();
    }

    private Transform GetTransform(SurfaceReference surfaceReference)
    {
        // An invalid LinkedElementId means the reference points into the host document, so no
        // transform is needed.
        if (surfaceReference.GetReference().LinkedElementId.Equals(ElementId.InvalidElementId))
            return Transform.Identity;

        var linkInstance = _doc.GetElement(surfaceReference.GetReference()) as RevitLinkInstance;
        // For a linked element the reference resolves to the link instance, whose total transform
        // maps link coordinates into the host. If the cast fails, Identity is used instead.
        return linkInstance?.GetTotalTransform() ?? Transform.Identity;
    }

    private Element GetElement(SurfaceReference surfaceReference)
    {
        Element element = _doc.GetElement(surfaceReference.GetReference());
        // The host document only knows the link instance, so the real element is looked up in the
        // link document by its linked id.
        if (element is RevitLinkInstance linkInstance)
            return linkInstance.GetLinkDocument().GetElement(surfaceReference.GetReference().LinkedElementId);

        return element;
    }

    public void Show()
    {
        _shapeId = DependencyContainer.GetShapeCreator().CreateDirectShape(_doc, _geometry);
        // The item counts as shown only if a valid shape id came back; moving and highlighting are
        // skipped otherwise.
        SetShown(!_shapeId.Equals(ElementId.InvalidElementId));
        if (IsShown)
            MoveShape();
        if (IsShown)
            DependencyContainer.GetHighlighter().Highlight(_shapeId);
    }

    private void MoveShape()
    {
        // Offsets the preview 0.01 internal units away from the chosen face, up for Top and down
        // otherwise, so it sits just off the surface it marks.
        XYZ direction = _floorFace.Equals(FloorFace.Top) ? XYZ.BasisZ : XYZ.BasisZ.Negate();
        ElementTransformUtils.MoveElement(_doc, _shapeId, direction * 0.01);
    }

    public void Hide()
    {
        // The shown flag is cleared first, so the item reads as hidden even when there is no shape
        // to delete.
        SetShown(false);
        if (_shapeId == null || _shapeId.Equals(ElementId.InvalidElementId))
            return;

        // The shape may already be gone, for example after a transaction rollback; deleting it
        // then is skipped.
        if (!(_doc.GetElement(_shapeId)?.IsValidObject ?? false))
            return;

        _doc.Delete(_shapeId);
    }

    public bool HasGeometry()
    {
        return _geometry.Any();
    }
}
