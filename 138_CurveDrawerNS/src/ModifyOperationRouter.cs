/*
 * Turns a ModifyType into five flags that say which modify options to show: multiple, copy,
 * constrain, disjoin and chain. The setters are private, so only this class can change the flags.
 */
using CurveDrawerNS.Misc;

internal sealed partial class ModifyOperationRouter
{
    public bool ShowMultiple { get; private set; }
    public bool ShowCopy { get; private set; }
    public bool ShowConstrain { get; private set; }
    public bool ShowDisjoin { get; private set; }
    public bool ShowChain { get; private set; }

    public ModifyOperationRouter(ModifyType modifyType)
    {
        // Both mirror variants call ConfigureMirror, so they show the same options. Any ModifyType
        // not listed here falls through to ConfigureDefault.
        switch (modifyType)
        {
            case ModifyType.MirrorByDrawing:
                ConfigureMirror();
                break;
            case ModifyType.MirrorByPicking:
                ConfigureMirror();
                break;
            case ModifyType.Offset:
                ConfigureOffset();
                break;
            case ModifyType.Copy:
                ConfigureCopy();
                break;
            case ModifyType.Move:
                ConfigureMove();
                break;
            default:
                ConfigureDefault();
                break;
        }
    }
}
