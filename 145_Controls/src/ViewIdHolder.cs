using System;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Holds a view identifier decoded from a constant.
/// </summary>
internal sealed class ViewIdHolder
{
    private Guid _ViewId = new Guid(ConstantDecoder.Decode(609442378));
}
