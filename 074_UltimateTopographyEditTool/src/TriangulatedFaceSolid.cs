/*
 * Turns an element picked through a reference into groups of geometry matchers, and lets each
 * triangulated face place topography point markers on itself. The record reader resolves the
 * reference, following a link instance into its linked document and taking the link's total
 * transform. The geometry reader then builds one group per mesh and one per face, meshes first.
 * Each face matcher keeps a triangulated solid copy of its face moved into model coordinates,
 * creates markers at the face's triangulation vertices on update, and answers whether a point,
 * element id or geometry object belongs to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ElementGeometryReader : IElementFacesRetriever, IPartCollector
{
  private readonly IFaceFinder faceFinder;
  private readonly IFaceTransformer faceTransformer;
  private readonly IFaceMapper faceMapper;

  public ElementGeometryReader(IFaceFinder faceFinder,
                               IFaceTransformer faceTransformer,
                               IFaceMapper faceMapper)
  {
    this.faceFinder = faceFinder;
    this.faceTransformer = faceTransformer;
    this.faceMapper = faceMapper;
  }

  /// <summary>
  /// A null element yields no groups rather than an exception.
  /// </summary>
  public IList<ElementGroup> CollectParts(Document document, Element element, Transform transform)
  {
    if (element == null)
    {
      return new List<ElementGroup>();
    }

    IList<ElementGroup> objectFaces = GetObjectFaces(document, element, transform);
    IList<ElementGroup> linkedFaces = GetLinkedFaces(document, element, transform);
    return objectFaces.Concat(linkedFaces).ToList();
  }

  private IList<ElementGroup> GetLinkedFaces(Document document, Element element, Transform transform)
  {
    GeometryElement geometry = element.get_Geometry(new Options());
    IList<(Face, Transform)> faces = faceFinder.GetObjectFacesWithTransform(geometry);
    IList<Face> movedFaces = GetMovedFaces(geometry, faces, transform);

    // movedFaces was mapped one to one from faces, so the index pairs each face with its mapped
    // copy; every face becomes a group holding a single matcher.
    return faces.Select((face, index) => (face, matchers: (IList<IGeometryMatcher>)new List<IGeometryMatcher>
                                                 {
                                                   new TriangulatedFaceSolid(document, movedFaces[index], transform)
                                                 }))
                .Select(pair => new ElementGroup(document, pair.matchers))
                .ToList();
  }

  private IList<Face> GetMovedFaces(GeometryElement geometry, IList<(Face, Transform)> faces, Transform transform)
  {
    return faces.Select(face => GetMovedLinkedFace(face.Item1, face.Item2, transform, geometry)).ToList();
  }

  private Face GetMovedLinkedFace(Face face, Transform faceTransform, Transform elementTransform, GeometryElement geometry)
  {
    return faceMapper.MapFace(face, faceTransform, elementTransform, geometry);
  }

  private IList<ElementGroup> GetObjectFaces(Document document, Element element, Transform transform)
  {
    GeometryElement geometry = element.get_Geometry(new Options());
    IList<(Mesh, Transform)> meshes = faceFinder.GetObjectMeshesWithTransform(geometry);

    // Entries without a mesh are skipped; each remaining mesh gets its own group holding one
    // builder.
    return meshes.Where(mesh => mesh.Item1 != null)
                 .Select(mesh => new TopographyMeshBuilder(document, mesh, transform))
                 .ToList()
                 .Select(builder => new ElementGroup(document, new List<IGeometryMatcher> { builder }))
                 .ToList();
  }
}

/// <summary>
/// Triangulated face of an element in the document
/// </summary>
internal sealed partial class TriangulatedFaceSolid : IGeometryMatcher
{

  private readonly Document document;
  private readonly Face face;
  private readonly Transform transform;
  private readonly IList<Solid> solids;

  private ElementId shapeId;
  private IList<ITopoPoint> markers;
  private readonly GeometryObject geometry;
  private OffsetRequest offsetRequest;

  public TriangulatedFaceSolid(Document document,
                               Face face,
                               Transform transform)
  {
    this.document = document;
    this.face = face;
    this.transform = transform;
    solids = CreateSolids();
    shapeId = ElementId.InvalidElementId;
    markers = new List<ITopoPoint>();
    geometry = face;
  }

  private IList<Solid> CreateSolids()
  {
    Mesh mesh = face.Triangulate(0d);
    IList<Solid> meshSolids = MakeSolids(mesh);
    IList<Solid> transformedSolids = TransformSolids(meshSolids);
    // Level of detail 0 asks for the coarsest triangulation. Solids are moved into model
    // coordinates before the offset because the offset direction is the face normal already mapped
    // by the same transform.
    return OffsetSolids(transformedSolids);
  }

  private IList<Solid> TransformSolids(IList<Solid> source)
  {
    return source.Select(f => TransformSolid(f)).ToList();
  }

  private IList<Solid> OffsetSolids(IList<Solid> source)
  {
    XYZ normal = GetNormal();
    // The solids are shifted 0.01 in Revit's internal units along that normal.
    Transform translation = Transform.CreateTranslation(normal * 0.01);
    return source.Select(solid => SolidUtils.CreateTransformed(solid, translation)).ToList();
  }

  private XYZ GetNormal()
  {
    // The normal is taken at UV (0, 0), so on a curved face it is the normal at that parameter
    // only.
    return transform.OfVector(face.ComputeNormal(UV.Zero));
  }

  private IList<Solid> MakeSolids(GeometryObject geometryObject)
  {
    if (geometryObject is Solid solid)
    {
      return new List<Solid>() { solid };
    }

    if (geometryObject is Mesh mesh)
    {
      return ServiceLocator.GetSolidFactory().Create(mesh, false);
    }

    return new List<Solid>();
  }

  public bool IsCloned()
  {
    return IsClonedElement();
  }

  private Boolean IsClonedElement()
  {
    // True only after a shape has been created and its element is still found and valid; if the
    // shape was deleted, GetElement returns null and the result is false.
    if (!shapeId.Equals(ElementId.InvalidElementId))
    {
      return document.GetElement(shapeId)?.IsValidObject ?? false;
    }

    return false;
  }

  /// <summary>
  /// Markers are built and placed before BuildShape, and the request is stored only after both
  /// finish.
  /// </summary>
  public void UpdateAllElements()
  {
    OffsetRequest request = GetOffsetRequest();
    GenerateElement(request);
    BuildShape();
    offsetRequest = request;
  }

  private OffsetRequest GetOffsetRequest()
  {
    return ServiceLocator.GetOffsetProvider().GetOffsetRequest();
  }

  private DirectShape CreateElement()
  {
    DirectShape shape = DirectShape.CreateElement(document, new ElementId(BuiltInCategory.OST_Topography));
    ServiceLocator.GetSelectionBox()
                  .Set(shape);
    // Storing the id lets IsCloned, GetElementIds and MatchesGeometry(ElementId) find this shape
    // later.
    shapeId = shape.Id;
    return shape;
  }

  private void GenerateElement(OffsetRequest request)
  {
    // Replaces the previous marker list; markers from an earlier update are no longer tracked
    // here.
    markers = CreateModelEntities(request);
    AddModelEntitiesToEnvironment();
  }

  private void AddModelEntitiesToEnvironment()
  {
    foreach (ITopoPoint marker in markers)
    {
      marker.Place();
    }
  }

  private IList<ITopoPoint> CreateModelEntities(OffsetRequest request)
  {
    IList<XYZ> points = GetShapePoints(request);
    return GetTransformedPoints(points).Select(CreateMarker).Cast<ITopoPoint>().ToList();
  }

  private IList<XYZ> GetTransformedPoints(IList<XYZ> points)
  {
    return points.Select(r => transform.OfPoint(r)).ToList();
  }

  private IList<XYZ> GetShapePoints(OffsetRequest request)
  {
    // The lift runs along Z in the face's own coordinates, before the transform is applied; a
    // distance of 2 moves vertex (1, 1, 0) to (1, 1, 2) before GetTransformedPoints maps it.
    // Density is passed as the triangulation's level of detail.
    Transform lift = Transform.CreateTranslation(XYZ.BasisZ * request.GetDistance());
    return face.Triangulate(request.Density).Vertices.Select(vertex => TransformPoint(vertex, lift)).ToList();
  }

  private XYZ TransformPoint(XYZ point, Transform pointTransform)
  {
    return pointTransform.OfPoint(point);
  }

  public IList<ElementId> GetElementIds()
  {
    List<ElementId> ids = markers.Select(r => r.GetElementId()).ToList();
    ids.Add(shapeId);
    // Invalid ids are dropped, so before a shape exists only marker ids come back, and with no
    // markers the list can be empty.
    return ids.Where(r => !r.Equals(ElementId.InvalidElementId)).ToList();
  }

  public IList<ITopoPoint> GetModelEntities()
  {
    return markers;
  }

  public bool MatchesGeometry(XYZ point)
  {
    // The query point is in model coordinates, so the inverse transform maps it back into the
    // face's coordinates before projecting.
    XYZ localPoint = transform.Inverse.OfPoint(point);
    IntersectionResult projection = face.Project(localPoint);
    if (projection == null)
    {
      return false;
    }
    // A point counts as on the face when its projection lies within 1e-05 of it.
    return projection.XYZPoint.DistanceTo(localPoint) < 1e-05;
  }

  public bool MatchesGeometry(ElementId elementId)
  {
    return shapeId.Equals(elementId);
  }

  public bool MatchesGeometry(GeometryObject geometryObject)
  {
    // A reference comparison with the face given to the constructor, not a geometric test.
    return geometry == geometryObject;
  }

  private Solid TransformSolid(Solid solid)
  {
    return SolidUtils.CreateTransformed(solid, transform);
  }

  private TopoPointMarker CreateMarker(XYZ point)
  {
    return new TopoPointMarker(document, point);
  }
}

internal sealed partial class LinkedGeometryReader : IRecordProvider
{

  private Document document;
  public LinkedGeometryReader() { }
  public ReferenceGroupResolver GetRecord(Document document, Reference reference)
  {
    // The document must be set first, since FindInDocument, GetTransformFromReference and
    // RetrieveElementFaces all read the field.
    AssignDocumentTo(document);
    Element element = FindInDocument(reference);
    Transform transform = GetTransformFromReference(reference);
    IList<ElementGroup> groups = RetrieveElementFaces(element, transform);
    return new ReferenceGroupResolver(document, reference, groups);
  }

  private Transform GetTransformFromReference(Reference reference)
  {
    if (document.GetElement(reference) is RevitLinkInstance linkInstance)
    {
      return linkInstance.GetTotalTransform();
    }
    return Transform.Identity;
  }

  private IList<ElementGroup> RetrieveElementFaces(Element element, Transform transform)
  {
    return ElementFacesRetrieverService(element).CollectParts(document, element, transform);
  }

  private Element FindInDocument(Reference reference)
  {
    Element element = document.GetElement(reference);
    if (element is RevitLinkInstance linkInstance)
    {
      // For a link, the reference's LinkedElementId names the element inside the linked document,
      // while the groups still receive the host document.
      return linkInstance.GetLinkDocument().GetElement(reference.LinkedElementId);
    }
    return element;
  }

  private void AssignDocumentTo(Document document)
  {
    this.document = document;
  }

}

internal sealed class ApplicationIdentity
{
  /// <summary>
  /// The Guid constructor throws FormatException if the resource string is not a valid GUID, so a
  /// bad resource fails as soon as this object is created.
  /// </summary>
  private Guid id = new Guid(ResourceCache.GetString(2099176903));
  public ApplicationIdentity() { }
}
