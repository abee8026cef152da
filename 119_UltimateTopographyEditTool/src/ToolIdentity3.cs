using System;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Holds a fixed GUID that identifies this tool.
/// </summary>
internal sealed class ToolIdentity3
{
    private Guid _toolGuid = new Guid(StringResolver.Lookup2(-1193622874));
}
