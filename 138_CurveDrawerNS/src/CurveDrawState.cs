/*
 * Holds the state of curve drawing: a public curve type, plus private fields for the curve source,
 * an active flag, the mode kind and the modify type, all hidden from debugger variable windows.
 */
using CurveDrawerNS.Misc;

/// <inheritdoc/>
internal sealed class CurveDrawState : SketchStateBase
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private CurveSource curveSource;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool isActive;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private ModeKind modeKind;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private ModifyType modifyType;

    /// <summary>
    /// Gets or sets the curve type being drawn.
    /// </summary>
    public EnvCurveType CurveType { get; set; }
}
