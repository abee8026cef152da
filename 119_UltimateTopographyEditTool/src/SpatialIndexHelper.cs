/*
 * Helpers for grouping mesh triangles through an R-tree keyed on each triangle's GetBounds box.
 * Triangles are indexed once, candidates come from box overlap and are then narrowed by the
 * IsOther and IsAdjacent tests, and the remaining helpers let a caller take found triangles out of
 * the tree, push them on a stack and drop them from a set.
 */
using RTree;
using System.Collections.Generic;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class SpatialIndexHelper : IGroupBuilder {
  public SpatialIndexHelper() { }

  private RTree<MeshTriangleInfo> BuildTree( IList<MeshTriangleInfo> triangles ) {
    RTree<MeshTriangleInfo> tree = new RTree<MeshTriangleInfo>();
    foreach ( MeshTriangleInfo obj in triangles )
      tree.Add( obj.GetBounds(), obj );

    return tree;
  }

  private IList<MeshTriangleInfo> FindIntersecting( RTree<MeshTriangleInfo> tree, MeshTriangleInfo triangle ) {
    // Box overlap only: results can include triangles that do not touch, and the query triangle
    // itself while it is still in the tree.
    return tree.Intersects( triangle.GetBounds() ).ToList();
  }

  private IList<MeshTriangleInfo> GetOthers( MeshTriangleInfo target, IList<MeshTriangleInfo> candidates ) {
    return candidates.Where( candidate => IsOther( target, candidate ) ).ToList();
  }

  private void RemoveFromTree( RTree<MeshTriangleInfo> tree, IList<MeshTriangleInfo> triangles ) {
    // Deletion looks entries up by the same GetBounds used in BuildTree, so a triangle's bounds
    // must be unchanged since insertion for it to be found.
    foreach ( MeshTriangleInfo obj in triangles ) tree.Delete( obj.GetBounds(), obj );
  }

  private IList<MeshTriangleInfo> GetAdjacent( MeshTriangleInfo reference, IList<MeshTriangleInfo> candidates ) {
    return candidates.Where( candidate => IsAdjacent( reference, candidate ) )
                     .ToList();
  }

  private void PushAll( Stack<MeshTriangleInfo> stack, IList<MeshTriangleInfo> triangles ) {
    foreach ( MeshTriangleInfo obj in triangles ) stack.Push( obj );
  }

  private void RemoveAll( HashSet<MeshTriangleInfo> set, IList<MeshTriangleInfo> triangles ) {
    foreach ( var obj in triangles ) set.Remove( obj );
  }
}
