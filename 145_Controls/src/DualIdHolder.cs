using System;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Holds two identifiers decoded from constants.
/// </summary>
internal sealed class DualIdHolder : GuidServerBase
{        
    private Guid _FirstId = new Guid(ConstantDecoder.Decode(609437151));
    private Guid _SecondId = new Guid(ConstantDecoder.Decode(609437168));
}
