/*
 * Keeps builders grouped by ElementId beside an R-tree of curves, a spatial index, plus an index
 * source and geometry.
 */
#region Namespaces

using System.Collections.Generic;
using Autodesk.Revit.DB;

#endregion

internal sealed class CurveIndex
{
   private readonly IDictionary<ElementId, CurveGroupBuilder> _groups;
   private RTree.RTree<Curve> _tree;
   private readonly IndexSource _indexSource;
   private readonly GeometryElement _geometry;
}
