namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System.Collections.Generic;

/// <summary>
/// Pairs a sketch context with its loop nodes. The node list starts empty, but SetNodes can replace
/// it with null.
/// </summary>
internal sealed class SketchInput
{
    private SketchContext _context;
    private List<LoopNode> _nodes = new List<LoopNode>();

    public SketchInput()
    {
    }

    internal SketchContext GetContext()
    {
        return _context;
    }

    internal void SetContext(SketchContext value)
    {
        _context = value;
    }

    internal List<LoopNode> GetNodes()
    {
        return _nodes;
    }

    internal void SetNodes(List<LoopNode> value)
    {
        _nodes = value;
    }
}
