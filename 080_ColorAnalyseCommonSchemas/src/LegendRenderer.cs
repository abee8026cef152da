internal sealed partial class LegendRenderer : IDocumentProcessor
{
    /// <summary>
    /// Takes no arguments and sets no state.
    /// </summary>
    public LegendRenderer()
    {
    }
}
