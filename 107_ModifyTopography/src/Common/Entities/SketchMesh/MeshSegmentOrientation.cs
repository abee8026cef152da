namespace ModifyTopography.Common.Entities.SketchMesh
{
    /// <summary>
    /// The direction of a sketch mesh row: along the grid's horizontal or vertical lines.
    /// </summary>
    public enum MeshSegmentOrientation
    {
        Horizontal,
        Vertical
    }
}
