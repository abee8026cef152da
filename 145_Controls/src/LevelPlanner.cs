using System.Collections.Generic;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Keeps a list of context items, which is null until it is assigned.
/// </summary>
internal sealed class LevelPlanner : IContextManager
{
    private IList<ContextItem> contextItems;

    public LevelPlanner()
    {
    }
}
