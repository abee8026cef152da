using System;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ToolIdentity
{
    /// <summary>
    /// The identifying string is resolved at construction time and must parse as a Guid.
    /// </summary>
    private Guid toolGuid = new Guid(StringResolver.Lookup2(-1193623430));

    public ToolIdentity()
    {
    }
}
