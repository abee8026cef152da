namespace ModifyTopography.Common.Entities
{
    /// <summary>
    /// Which edit mode has changes not yet taken into the state history; Absent when none.
    /// </summary>
    public enum Changes
    {
        Absent,
        SmoothingPresent,
        InflationPresent,
        SculpturingPresent,
        MeshControlPresent
    }
}
