namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Has no state and a parameterless constructor; it exists to satisfy IEdgeProvider2.
/// </summary>
internal sealed class FaceEdgeCollector : IEdgeProvider2
{
    public FaceEdgeCollector() : base()
    {
    }
}
