namespace RevitFloorHoleCaps.Entities.MultilangManagerNS
{
    /// <summary>
    /// The texts of the floor hole caps' user interface.
    /// </summary>
    public enum MultiLangKey
    {
        LabelType,
        BtnCancelText,
        BtnOkText,
        CaptionCompleteFloor,
        FilterSelectFloorsText,
        FilterSelectFloorText,
        FilterSelectHoleText,
        GrSpecialSettingsText,
        LbIncludeInteriorPointsText,
        LbLevelText,
        LbOffsetFromLevelText,
        LbRelatedElevationText,
        TransactionName,
        ProgressBarTitle,
        ComboboxFloorTypeGroup,
        ComboboxRoofTypeGroup,
        ComboboxOthersTypeGroup,
        ComboboxToposolidTypeGroup,
        LbBoundaryOffset,
        FailingMessage
    }
}
