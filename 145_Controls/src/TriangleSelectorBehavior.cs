internal sealed class TriangleSelectorBehavior : IEdgeJoiner
{
    public TriangleSelectorBehavior() : base()
    {
    }
}
