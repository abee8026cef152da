/// <summary>
/// The next step the analysis workflow takes when the pick it waits in ends: the windows register
/// one and press Esc.
/// </summary>
internal enum AnalysisPhase
{
    Idle,
    OpenAnalysisWindow,
    EditAnalysis,
    UpdateRanges,
    UpdateRangesAndEdit,
    Completed,
    ApplyColors,
    DeleteAnalysis
}
