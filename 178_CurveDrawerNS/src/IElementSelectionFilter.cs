namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names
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
