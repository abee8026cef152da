/// <summary>
/// Implementation of ISlabShapeSplitter with no dependencies.
/// </summary>
internal sealed class CurveLengthTask : ISlabShapeSplitter
{
    public CurveLengthTask()
    {
    }
}
