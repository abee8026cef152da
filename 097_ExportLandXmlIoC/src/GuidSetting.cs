using System;

internal sealed class GuidSetting : IStateStore
{
    /// <summary>
    /// The Guid stays all zeros unless it is set elsewhere.
    /// </summary>
    private Guid _schemaGuid = new Guid("00000000-0000-0000-0000-000000000000");
}
