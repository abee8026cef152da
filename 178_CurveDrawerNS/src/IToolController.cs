namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names
/// <summary>
/// Starts, ends or cancels an interactive tool.
/// </summary>
internal interface IToolController
{
    void Begin();
    void End();
    /// <summary>
    /// Cancel is for abandoning the tool; End is for finishing it normally.
    /// </summary>
    void Cancel();
}
