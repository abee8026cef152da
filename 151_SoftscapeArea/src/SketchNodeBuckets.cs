namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System.Collections.Generic;

/// <summary>
/// Splits loop nodes into primary and secondary lists; both lists start empty rather than null.
/// </summary>
internal sealed class SketchNodeBuckets
{
    private List<LoopNode> _primaryNodes = new List<LoopNode>();
    private List<LoopNode> _secondaryNodes = new List<LoopNode>();

    public SketchNodeBuckets()
    {
    }

    public List<LoopNode> GetPrimaryNodes()
    {
        return _primaryNodes;
    }

    public void SetPrimaryNodes(List<LoopNode> value)
    {
        _primaryNodes = value;
    }

    public List<LoopNode> GetSecondaryNodes()
    {
        return _secondaryNodes;
    }

    public void SetSecondaryNodes(List<LoopNode> value)
    {
        _secondaryNodes = value;
    }
}
