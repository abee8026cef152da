internal sealed partial class IntersectionTrimmer : CurveShapeBase
{
    /// <summary>
    /// Both fields are readonly, so they can be set only during construction.
    /// </summary>
    private readonly SketchElementView m_view;
    private readonly CurveSettingsStore m_settingsStore;
}
