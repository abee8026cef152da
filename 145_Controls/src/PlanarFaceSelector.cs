/// <summary>
/// Implementation of ICurveMerger that has no dependencies.
/// </summary>
internal sealed class PlanarFaceSelector : ICurveMerger
{
    public PlanarFaceSelector()
    {
    }

}
