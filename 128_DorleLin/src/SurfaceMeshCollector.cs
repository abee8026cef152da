/*
 * Turns picked references into triangle meshes. Each reference is resolved to its element. For a
 * link instance, the linked element is fetched from the link document, and its meshes are moved
 * into host coordinates by the instance's total transform. Topography surfaces give their mesh
 * geometry directly, host objects give their triangulated top faces, and any other element gives
 * nothing. GetMeshes stores the document in a field that the per-reference method reads.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using System;
using System.Collections.Generic;
using System.Linq;

#nullable disable
internal sealed class SurfaceMeshCollector : IElementCollection
{
  private Autodesk.Revit.DB.Document document;

  public IList<Mesh> GetMeshes(Autodesk.Revit.DB.Document document, IList<Reference> references)
  {
    this.SetDocument(document);
    return references.SelectMany<Reference, Mesh>(new Func<Reference, IEnumerable<Mesh>>(this.CollectMeshes)).ToList<Mesh>();
  }

  private void SetDocument(Autodesk.Revit.DB.Document document) => this.document = document;

  private IList<Mesh> CollectMeshes(Reference reference)
  {
    Autodesk.Revit.DB.Element element = this.document.GetElement(reference);
    if (!(element is RevitLinkInstance revitLinkInstance))
      return this.CollectMeshes(element);
    Autodesk.Revit.DB.Document linkDocument = revitLinkInstance.GetLinkDocument();
    Transform totalTransform = revitLinkInstance.GetTotalTransform();
    Autodesk.Revit.DB.Element linkedElement = linkDocument.GetElement(reference.LinkedElementId);
    // Without the transform, linked meshes would stay in the link's own coordinates and be
    // misplaced relative to the host.
    return this.CollectMeshes(linkedElement).Select<Mesh, Mesh>(mesh => mesh.get_Transformed(totalTransform)).ToList<Mesh>();
  }

  private IList<Mesh> CollectMeshes(Autodesk.Revit.DB.Element element)
  {
    switch (element)
    {
      case TopographySurface topographySurface:
        return topographySurface.get_Geometry(new Options()).OfType<Mesh>().ToList<Mesh>();
      case HostObject hostObject:
        return HostObjectUtils.GetTopFaces(hostObject).Select<Reference, GeometryObject>(new Func<Reference, GeometryObject>(hostObject.GetGeometryObjectFromReference)).OfType<Face>().Select<Face, Mesh>(face => face.Triangulate()).ToList<Mesh>();
      default:
        return new List<Mesh>();
    }
  }
}
