namespace CSF
{
    /// <summary>
    /// The cloth simulation filter, which would part a cloud's ground points from the rest. The point cloud
    /// tool only holds one: PointCloudSectionBuilder keeps its clothFilter field null and its ground filter
    /// switched off, and nothing calls into the filter, so it has no members here.
    /// </summary>
    public class CSF
    {
    }
}
