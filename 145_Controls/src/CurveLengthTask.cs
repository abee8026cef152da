namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Implementation of ISlabShapeSplitter with no dependencies.
/// </summary>
internal sealed class CurveLengthTask : ISlabShapeSplitter
{
    public CurveLengthTask()
    {
    }
}
