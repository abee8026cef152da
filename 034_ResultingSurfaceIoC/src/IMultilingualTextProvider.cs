using ResultingSurfaceIoC.Entities.MultilangManagerNS;

/// <summary>
/// Looks up display text by key so that user-facing strings are not hard-coded.
/// </summary>
internal interface IMultilingualTextProvider
{
	string GetText(MultiLangKey key);
}
