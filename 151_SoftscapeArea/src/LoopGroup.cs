namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System.Collections.Generic;
using System.Linq;

internal sealed class LoopGroup
{
    private readonly List<LoopNode> loops;

    private readonly string name;

    internal LoopGroup(List<LoopNode> loops, string name)
    {
        // Each node is copied when the group is built, but the copies still share their children
        // and element lists with the source nodes.
        this.loops = loops.Select((LoopNode c) => new LoopNode(c)).ToList();
        this.name = name;
    }

    internal List<LoopNode> GetLoops()
    {
        return loops;
    }

    internal string GetName()
    {
        return name;
    }
}
