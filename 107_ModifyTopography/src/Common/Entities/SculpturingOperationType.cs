namespace ModifyTopography.Common.Entities
{
    /// <summary>
    /// What sculpturing does to the points under the shape: raise/lower them by the gain, or
    /// smooth them out.
    /// </summary>
    public enum SculpturingOperationType
    {
        Gain,
        SmoothOut
    }
}
