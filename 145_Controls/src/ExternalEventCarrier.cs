using System;

/// <summary>
/// Store whose carrier identifier is decoded from a constant.
/// </summary>
internal sealed class ExternalEventCarrier : IAgStore
{
    private Guid _CarrierId = new Guid(ConstantDecoder.Decode(609442604));
}
