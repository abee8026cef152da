/*
 * A localized item with a fixed GUID identifier; its display name and description are translated
 * from message keys in the constructor.
 */
using System;
using CurveDrawerNS.Entities.MultilangManagerNS;

internal sealed class SketchingToolSettings : LocalizedItemBase
{
	public SketchingToolSettings()
	{
		itemId = new Guid("0a31aafa-3ff7-46d7-8b54-6b8bfcb2d959");
		displayName = localizer.Translate(MultiLangKey.MsgLinesCannotIntersectEachOther);
		description = localizer.Translate(MultiLangKey.MsgQuitSketching);
	}
}
