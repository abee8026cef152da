/// <summary>
/// The answer of the prompt dialog: none, apply, or cancel.
/// </summary>
internal enum AnalysisSelection
{
    None,
    Apply,
    Cancel
}
