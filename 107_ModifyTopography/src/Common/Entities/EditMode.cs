namespace ModifyTopography.Common.Entities
{
    /// <summary>
    /// The tool's edit modes; None until the user picks one.
    /// </summary>
    public enum EditMode
    {
        None,
        Smoothing,
        Inflation,
        MeshControl,
        Sculpturing,
        SelectionRegion
    }
}
