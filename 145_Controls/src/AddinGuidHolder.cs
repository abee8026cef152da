using System;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Holds a fixed GUID built from its component fields.
/// </summary>
internal sealed class AddinGuidHolder
{
    private Guid _ID = new Guid(0x2475, 0, 0, 0xC0, 0, 0, 0, 0, 0, 0, 0x46);
    public AddinGuidHolder()
    {
    }
}
