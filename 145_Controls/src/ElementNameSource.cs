using System;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Name provider whose source identifier is decoded from a constant.
/// </summary>
internal sealed class ElementNameSource : NameProviderBase
{
    private Guid _SourceId = new Guid(ConstantDecoder.Decode(609436434));
}
