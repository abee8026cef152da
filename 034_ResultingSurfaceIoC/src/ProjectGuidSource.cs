namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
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
