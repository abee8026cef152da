using System;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ToolIdentity
{
    /// <summary>
    /// A fixed literal, so every instance carries the same id.
    /// </summary>
    private Guid id = new Guid("24DF2285-E8B3-4952-9B64-17F22DDD2878");
}
