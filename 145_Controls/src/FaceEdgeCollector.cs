/// <summary>
/// Has no state and a parameterless constructor; it exists to satisfy IEdgeProvider2.
/// </summary>
internal sealed class FaceEdgeCollector : IEdgeProvider2
{
    public FaceEdgeCollector() : base()
    {
    }
}
