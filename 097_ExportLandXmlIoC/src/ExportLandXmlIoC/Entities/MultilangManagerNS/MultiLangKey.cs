/*
 * Keys that ILocalizer.GetText accepts to return the localized text for the export window, its
 * messages and its transactions.
 */
namespace ExportLandXmlIoC.Entities.MultilangManagerNS {
	public enum MultiLangKey {
		BottomText,
		BtnCancel,
		BtnExport,
		CaptionExportLandXML,
		FailedIdsText,
		FilterSelectTopographySurfaces,
		GbCoordinateSystemBasis,
		GbSelection,
		InHostText,
		LbSystemOfMeasurement,
		MsgFollowingElementsFailed,
		MsgPartiallyCompleted,
		MsgSuccessfullyCompleted,
		RbProjectInternal,
		RbShared,
		TdExportCompleted,
		TopText,
		TransactExportLandXMLText,
		TransactGrLandXmlSelection,
		RbUseTopSurface,
		RbUseBottomSurface,
		RbSpecifyFace,
		LbItemsSelected,
		NameTopographySurface,
		GbSlabSelectionSettings,
		LbSelectAlignmentTopographySlab,
	}
}
