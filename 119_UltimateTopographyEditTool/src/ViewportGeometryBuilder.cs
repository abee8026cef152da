namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Builds geometry for the active view
/// </summary>
internal sealed partial class ViewportGeometryBuilder : IElementSelector2
{
    /// <summary>
    /// Screen point converter
    /// </summary>
    private readonly IScreenPointConverter pointConverter;
    /// <summary>
    /// Selection filter factory
    /// </summary>
    private readonly ISelectionFilterFactory filterFactory;
    /// <summary>
    /// View point projector
    /// </summary>
    private readonly IViewPointProjector pointProjector;
    /// <summary>
    /// View state
    /// </summary>
    private aws viewState;
    /// <summary>
    /// All three collaborators are stored as given, without null checks, so a null fails only when
    /// it is first used.
    /// </summary>
    public ViewportGeometryBuilder(IScreenPointConverter converter, ISelectionFilterFactory factory, IViewPointProjector projector)
    {
        pointConverter = converter;
        filterFactory = factory;
        pointProjector = projector;
    }
}
