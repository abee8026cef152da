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
