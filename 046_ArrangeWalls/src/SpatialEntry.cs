/*
 * Pairs a curve and its R-tree box with a layer type, exterior by default, and a list of
 * projections.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

sealed class SpatialEntry
{
    public Curve Curve;
    public RTree.Rectangle Box;
    public ShellLayerType LayerType = ShellLayerType.Exterior;
    public List<Projection> Points = new List<Projection>();
}
