using System;

/// <summary>
/// Holds the tool's identifier, read from the resource cache when an instance is created.
/// </summary>
internal sealed class ToolGuidHolder
{
    private Guid _toolGuid = new Guid(ResourceCache.GetString(2099176014));
}
