namespace CSF
{
    /// <summary>
    /// A point of the cloth simulation filter. The point cloud tool names it only in delegate fields that
    /// nothing sets (PointCloudSectionBuilder.DelegateCache), so it has no members here.
    /// </summary>
    public struct XYZ
    {
    }
}
