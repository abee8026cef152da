using System;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Holds the tool's identifier, read from the resource cache when an instance is created.
/// </summary>
internal sealed class ToolGuidHolder
{
    private Guid _toolGuid = new Guid(ResourceCache.GetString(2099176014));
}
