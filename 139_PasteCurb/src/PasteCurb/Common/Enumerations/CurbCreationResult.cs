namespace PasteCurb.Common.Enumerations
{
    /// <summary>
    /// Outcome of one pass of curb creation or hosting.
    /// </summary>
    public enum CurbCreationResult
    {
        Succeed,
        Rollback,
        Restart,
        Failed
    }
}
