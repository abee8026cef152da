/*
 * Enumerates keys for localized interface strings: button and window captions, group box and label
 * texts, task dialog messages, transaction group names and thumbnail style names.
 */
namespace RangeLegend.Common.MultilangManagerNS;

public enum MultiLangKey
{
	/// <summary>
	/// Values are implicit and start at zero in declaration order, so inserting a member shifts
	/// every later number.
	/// </summary>
	BtnApplyToExistingLegends,
	BtnCancel,
	BtnCreateDefaultTag,
	BtnOk,
	CaptionRangeLegend,
	CaptionRangeLegendSettings,
	GbMaterialTagSettings,
	GbThumbnailSizeSettings,
	LbDistanceToThumbnail,
	LbGapBetweenThumbnails,
	LbRangeElementPreview,
	LbSelectRangeElement,
	LbThumbnailHeight,
	LbThumbnailStyle,
	LbThumbnailWidth,
	TdNoSelectedMaterialTag,
	TdThereAreNoProperObjects,
	TransactGrRangeLegend,
	ThumbStyleVerticalLeft,
	ThumbStyleVerticalRight,
	ThumbStyleHorizontalTop,
	ThumbStyleHorizontalBottom,
	ThumbStyleHorizontalCenter,
	ThumbStyleVerticalCenter,
	ViewInNotLegend,
	BtnNewLegend,
	WarningTitle,
	SaveSettingsEventName,
	TransactGrCreateRangeLegend
}
