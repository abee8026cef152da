using System;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ToolIdentity2
{
    /// <summary>
    /// Built when the object is created; throws if the resolved string is not in Guid format.
    /// </summary>
    private Guid _parameterGuid =
        new Guid(StringResolver.Lookup2(-1193622761));
}
