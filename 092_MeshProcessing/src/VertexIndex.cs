/// <summary>
/// Holds left, right and current HalfEdge nodes, a current X and a finished flag; Reset returns all
/// of them to defaults.
/// </summary>
internal sealed class VertexIndex
{
    public HalfEdge LeftNode;
    public HalfEdge RightNode;
    public HalfEdge CurrentNode;
    public double CurrentX;
    public bool IsFinished;

    public void Reset()
    {
        LeftNode = null;
        RightNode = null;
        CurrentNode = null;
        CurrentX = 0;
        IsFinished = false;
    }
}
