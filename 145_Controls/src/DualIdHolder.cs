using System;

/// <summary>
/// Holds two identifiers decoded from constants.
/// </summary>
internal sealed class DualIdHolder : GuidServerBase
{        
    private Guid _FirstId = new Guid(ConstantDecoder.Decode(609437151));
    private Guid _SecondId = new Guid(ConstantDecoder.Decode(609437168));
}
