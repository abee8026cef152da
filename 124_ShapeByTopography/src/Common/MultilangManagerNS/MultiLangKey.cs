/*
 * Enumerates keys for message captions and texts, each pinned to an explicit integer from 0 to 12,
 * so a member's numeric value stays fixed even if members are reordered.
 */
namespace ShapeByTopography.Common.MultilangManagerNS
{
    public enum MultiLangKey
    {
        MsgAnyFloorsOrRoofsText = 0,
        MsgCaptionAttentionText = 1,
        MsgCaptionMessageText = 2,
        MsgNoPointText = 3,
        MsgNoTopographyText = 4,
        MsgSomeFloorsOrRoofsText = 5,
        MsgTheInputPoint = 6,
        TransactGrShapeFloorText = 7,
        TxtAddPointsText = 8,
        TxtAddSplitLineText = 9,
        TxtFromText = 10,
        TxtProgressText = 11,
        MsgStructuralLayerLiftMessage = 12,
    }
}
