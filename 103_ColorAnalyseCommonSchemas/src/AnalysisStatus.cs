/// <summary>
/// What the colour analysis is doing: nothing, analysing a surface, or only editing schemes.
/// </summary>
internal enum AnalysisStatus
{
    None,
    Analysing,
    Editing
}
