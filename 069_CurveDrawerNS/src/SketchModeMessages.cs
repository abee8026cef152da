/*
 * Sets the base class Id from a resource string and fills the empty-sketch and quit-sketch
 * messages from the multilingual text lookup.
 */
using System;
using CurveDrawerNS.Entities.MultilangManagerNS;

internal sealed class SketchModeMessages: NameProviderBase
{
	public SketchModeMessages()
	{
		// new Guid(string) throws FormatException if the looked-up string is not in a GUID format,
		// so construction fails before the messages are set.
		Id = new Guid(ResourceLookup.GetString(-1351945641));
		EmptySketchMessage = MultilangManager.GetText(MultiLangKey.MsgSketchIsEmpty);
		QuitSketchMessage = MultilangManager.GetText(MultiLangKey.MsgQuitSketching);
	}
}
