using System.Collections.Generic;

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
