internal sealed partial class DefaultAnalysisCommand : IRecordReader
{
    /// <summary>
    /// Takes no arguments and sets no state.
    /// </summary>
    public DefaultAnalysisCommand()
    {
    }
}
