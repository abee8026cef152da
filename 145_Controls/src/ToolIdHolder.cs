using System;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Holds the tool's identifier, built once per instance from a decoded constant.
/// </summary>
internal sealed class ToolIdHolder
{
    private Guid _ToolId = new Guid(ConstantDecoder.Decode(609442152));
}
