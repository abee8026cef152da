using System;
using CurveDrawerNS.Entities.MultilangManagerNS;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class SketchingToolInfo : DeleteFailureReporter
{
	public SketchingToolInfo()
	{
		// Fixed id, so the same failure is recognised each time this reporter is used.
		this.FailureGuid = new global::System.Guid(StringCache.cwc(1629208930));
		// The message and its resolution text are translated once, when the reporter is built.
		this.FailureDescription = Log.Translate2(global::CurveDrawerNS.Entities.MultilangManagerNS.MultiLangKey.MsgLinesCannotIntersectEachOther);
		this.ResolutionText = Log.Translate2(global::CurveDrawerNS.Entities.MultilangManagerNS.MultiLangKey.MsgQuitSketching);
	}
}
