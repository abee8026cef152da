/*
 * Gathers the services an element selector works with: a point picker, a point projector, a
 * highlighter and a polyline builder. All are received through the constructor and fixed after it.
 */
using SoftscapeArea;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
internal sealed partial class ViewElementSelector : IElementSelector
{
  private readonly IPointPicker2 pointPicker;
  private readonly IPointProjector pointProjector;
  private readonly IHighlighter highlighter;
  private readonly IPolylineBuilder polylineBuilder;
  /// <summary>
  /// Not set by the constructor, so it starts at its type's default value.
  /// </summary>
  private SelectionState state;

  public ViewElementSelector(IPointPicker2 pointPicker,
                             IPointProjector pointProjector,
                             IHighlighter highlighter,
                             IPolylineBuilder polylineBuilder)
  {
    this.pointPicker = pointPicker;
    this.pointProjector = pointProjector;
    this.highlighter = highlighter;
    this.polylineBuilder = polylineBuilder;
  }
}
