/*
 * Holds modify-dialog state: three element handles, an optional offset, a native window handle,
 * converters and accept and cancel callbacks.
 */
using System;

internal sealed class ModifyDialogContext
{
    private readonly IStageController m_stageController;
    private readonly IPointConverter m_pointConverter;
    private ElementHandle m_firstElement;
    private readonly WindowTitleReader m_titleReader;
    private ElementHandle m_secondElement;
    private double? m_offset;
    private ElementHandle m_thirdElement;
    private readonly nint m_windowHandle;
    private Action m_onAccept;
    private Action m_onCancel;
}
