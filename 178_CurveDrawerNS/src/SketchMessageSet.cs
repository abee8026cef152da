using CurveDrawerNS.Entities.MultilangManagerNS;

internal sealed class SketchMessageSet : DeleteFailureReporter
{
    public SketchMessageSet()
    {
        // Fixed GUID identifying this failure definition; changing it makes it a different failure
        // type.
        FailureGuid = new System.Guid("eb1501fe-e8e4-4ff7-b7ff-25f8979235c1");
        FailureDescription = LocalizationService.Translate2(MultiLangKey.MsgLinesMustBeClosedLoops);
        ResolutionText = LocalizationService.Translate2(MultiLangKey.MsgQuitSketching);
    }
}
