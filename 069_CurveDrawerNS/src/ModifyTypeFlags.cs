/*
 * Holds five option flags, whose values the constructor picks from a preset chosen by the modify
 * type.
 */
using CurveDrawerNS.Misc;

internal sealed partial class ModifyTypeFlags
{
    private bool m_option1;
    private bool m_option2;
    private bool m_option3;
    private bool m_option4;
    private bool m_option5;

    public ModifyTypeFlags(ModifyType modifyType)
    {
        // Each case sets one preset and returns at once, so only one preset is applied.
        switch (modifyType)
        {
            case ModifyType.MirrorByDrawing:
                setMirrorFlags();
                return;
            // Mirroring by picking and by drawing get the same flags.
            case ModifyType.MirrorByPicking:
                setMirrorFlags();
                return;
            case ModifyType.Offset:
                setOffsetFlags();
                return;
            case ModifyType.Copy:
                setCopyFlags();
                return;
            case ModifyType.Move:
                setMoveFlags();
                return;
            // Any modify type not listed above, including unnamed enum values, gets the default
            // flags.
            default:
                setDefaultFlags();
                return;
        }
    }
}
