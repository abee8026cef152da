namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Implementation of ICurveMerger that has no dependencies.
/// </summary>
internal sealed class PlanarFaceSelector : ICurveMerger
{
    public PlanarFaceSelector()
    {
    }

}
