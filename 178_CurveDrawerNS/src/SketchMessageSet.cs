using CurveDrawerNS.Entities.MultilangManagerNS;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class SketchMessageSet : DeleteFailureReporter
{
    public SketchMessageSet()
    {
        // Fixed GUID identifying this failure definition; changing it makes it a different failure
        // type.
        FailureGuid = new System.Guid("eb1501fe-e8e4-4ff7-b7ff-25f8979235c1");
        FailureDescription = ServiceLocator.Get<IMultiLangTranslator>().Translate2(MultiLangKey.MsgLinesMustBeClosedLoops);
        ResolutionText = ServiceLocator.Get<IMultiLangTranslator>().Translate2(MultiLangKey.MsgQuitSketching);
    }
}
