/// <inheritdoc/>
internal sealed class SketchSession : SessionBase
{
    /// <summary>
    /// Sketch options, the element filter and the options provider, all supplied by the caller.
    /// </summary>
    private readonly SketchOptions options;
    private readonly ElementFilter2 elementFilter;
    private readonly OptionsProvider optionsProvider;

    /// <summary>
    /// Initializes a new instance of the SketchSession class.
    /// </summary>
    public SketchSession(SketchOptions options, ElementFilter2 elementFilter, OptionsProvider optionsProvider)
    {
        this.options = options;
        this.elementFilter = elementFilter;
        this.optionsProvider = optionsProvider;
    }
}
