namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
internal sealed partial class ToolContext : IRectSelector
{
    private readonly IPointPicker2 _pointPicker;
    private readonly ISelectionFilterFactory _selectionFilterFactory;
    private readonly IPointProjector _pointProjector;
    /// <summary>
    /// Not set by the constructor and stays null until assigned elsewhere.
    /// </summary>
    private ChainCache _chainCache;

    public ToolContext(IPointPicker2 pointPicker, ISelectionFilterFactory selectionFilterFactory, IPointProjector pointProjector)
    {
        _pointPicker = pointPicker;
        _selectionFilterFactory = selectionFilterFactory;
        _pointProjector = pointProjector;
    }
}
