using System;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ToolIdentity
{
    /// <summary>
    /// Fixed id read from the resource table when the instance is created.
    /// </summary>
    private Guid _id = new Guid(ResourceCache.GetString(2099176812));
}
