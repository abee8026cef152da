using System;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ProjectIdentity
{
    /// <summary>
    /// The project identifier is read from the resource cache once, when the instance is created.
    /// </summary>
    private Guid projectId = new Guid(ResourceCache.GetString(2099176352));
}
