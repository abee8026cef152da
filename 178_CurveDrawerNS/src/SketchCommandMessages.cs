using System;
using CurveDrawerNS.Entities.MultilangManagerNS;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Sketch가 비어 있을 때 보여줄 메시지를 제공한다.
/// </summary>
internal sealed class SketchCommandMessages : WallTypeDuplicator2
{
    public SketchCommandMessages()
    {
        // The failure is identified by a fixed GUID, and its text comes from the language
        // resources.
        this.FailureGuid = new Guid(StringCache.Get(1629208895));
        this.FailureDescription = this.Log.Translate2(MultiLangKey.MsgSketchIsEmpty);
        this.ResolutionText = this.Log.Translate2(MultiLangKey.MsgQuitSketching);
    }
}
