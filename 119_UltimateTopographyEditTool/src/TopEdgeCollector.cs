/*
 * Finds the outline edges of a host object's top surface. It resolves the top-face references to
 * faces, gathers every edge from their loops, and keeps only the edges that do not have top faces
 * on both sides.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TopEdgeCollector : IEdgeProvider
{
  public TopEdgeCollector()
  {
  }

  public IList<Edge> GetEdges(HostObject a)
  {
    // A null host gives an empty list rather than an exception.
    if (a == null)
      return (IList<Edge>) new List<Edge>();
    HashSet<Face> topFaces = HostObjectUtils.GetTopFaces(a)
      .Select<Reference, GeometryObject>(new Func<Reference, GeometryObject>(a.GetGeometryObjectFromReference))
      .Where<GeometryObject>(geometry => geometry is Face)
      .Cast<Face>()
      .ToHashSet<Face>();
    // ToHashSet removes an edge that shows up in the loops of two adjacent faces, before the
    // interior edges are filtered out.
    return (IList<Edge>) topFaces
      .Select<Face, EdgeArrayArray>(face => face.EdgeLoops)
      .SelectMany<EdgeArrayArray, EdgeArray>(loops => loops.Cast<EdgeArray>())
      .SelectMany<EdgeArray, Edge>(loop => loop.Cast<Edge>())
      .ToHashSet<Edge>()
      .Where<Edge>(edge => !this.IsSharedByFaces(edge, topFaces))
      .ToList<Edge>();
  }

  /// <summary>
  /// An edge has two faces, GetFace(0) and GetFace(1). When both are top faces, the edge lies
  /// inside the top surface and is excluded.
  /// </summary>
  private bool IsSharedByFaces(Edge a, HashSet<Face> b) => Enumerable.Range(0, 2).Select<int, Face>(new Func<int, Face>(a.GetFace)).All<Face>(new Func<Face, bool>(b.Contains));
}
