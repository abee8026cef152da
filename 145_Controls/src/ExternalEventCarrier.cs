using System;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Store whose carrier identifier is decoded from a constant.
/// </summary>
internal sealed class ExternalEventCarrier : IAgStore
{
    private Guid _CarrierId = new Guid(ConstantDecoder.Decode(609442604));
}
