using System;

/// <inheritdoc />
internal sealed class ProjectGuidSource : ILockedElementChecker
{
    #region Fields

    /// <summary>
    /// Starts as the all-zero Guid until a project value is assigned.
    /// </summary>
    private Guid _guid = new("00000000-0000-0000-0000-000000000000");

    #endregion
}
