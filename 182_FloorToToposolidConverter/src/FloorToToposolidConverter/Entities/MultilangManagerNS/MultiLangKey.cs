namespace FloorToToposolidConverter.Entities.MultilangManagerNS
{
    /// <summary>
    /// The texts of the tool; each name is also its key in the language file.
    /// </summary>
    public enum MultiLangKey
    {
        WindowTitle,
        MainLabelFirstPart,
        MainLabelSecondPart,
        LbBaseLevel,
        LbFamilyType,
        BtnOk,
        BtnCancel,
        TransactionGroupName,
        GroupNameLevels,
        GroupNameOthers,
        GroupNamePreserveLevel,
        GroupNameFindOrCreateSimilarType,
        GroupNameToposolidType,
        GroupNameOtherType,
        SelectionFloorText,
        MsgCanNotRebuildOpenings,
        BtnCancelCanNotRebuildOpenings,
        MsgOpeningsWereMadeBySplit,
        MsgRebuildSketchMessageMain,
        MsgRebuildSketchMessageRebuild,
        MsgRebuildSketchMessageExclude,
    }
}
