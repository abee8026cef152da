namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using ResultingSurfaceIoC.Entities.MultilangManagerNS;

/// <summary>
/// Looks up display text by key so that user-facing strings are not hard-coded.
/// </summary>
internal interface IMultilingualTextProvider
{
	string GetText(MultiLangKey key);
}
