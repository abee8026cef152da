using System;

internal sealed class ToolIdentity
{
    /// <summary>
    /// Fixed id read from the resource table when the instance is created.
    /// </summary>
    private Guid _id = new Guid(ResourceCache.GetString(2099176812));
}
