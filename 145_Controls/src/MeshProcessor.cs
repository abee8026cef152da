namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
internal sealed class MeshProcessor : IPolylineBuilder
{
    private readonly IPointPairGrouper failedMaterialDefiner;
    private readonly IRTreeIndexer xyzConverter;
    /// <summary>
    /// Spatial index over mesh triangles. The constructor does not build it, so it is null until
    /// populated.
    /// </summary>
    private RTree.RTree<Autodesk.Revit.DB.MeshTriangle> triangleRTree;
    public MeshProcessor(IPointPairGrouper failedMaterialDefiner, IRTreeIndexer xyzConverter)
    {
        this.failedMaterialDefiner = failedMaterialDefiner;
        this.xyzConverter = xyzConverter;
    }
}
