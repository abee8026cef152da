using Autodesk.Revit.DB;
using RTree;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Builds a spatial index of curves so lookups avoid scanning every curve.
/// </summary>
internal sealed class CurveIndexBuilder : ICurveGrouper2
{
    readonly IRTreeIndexer treeIndexer;
    /// <summary>
    /// Stays null until a tree is built; code that reads it must handle that.
    /// </summary>
    RTree<Curve> curveTree;

    public CurveIndexBuilder(IRTreeIndexer indexer) : base()
    {
        treeIndexer = indexer;
    }
}
