/// <summary>
/// Decides whether a curve endpoint can be selected.
/// </summary>
internal interface IElementSelectionFilter
{
    /// <summary>
    /// Returns false to block selecting that endpoint.
    /// </summary>
    bool AllowSelection(CurveEndpoint endpoint);
}
