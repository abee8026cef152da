using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RevitFloorHoleCaps
{
    /// <summary>
    /// An R-tree of curves and the query box around a point.
    /// </summary>
    internal interface TreeBuilderBase
    {
        RTree.RTree<Curve> BuildTree(IList<Curve> lines, double buffer);

        RTree.Rectangle GetBounds(XYZ point, double buffer);
    }
}
