namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using Autodesk.Revit.DB;

/// <summary>
/// Keeps the highlight state of one existing element in one view.
/// </summary>
internal sealed class ExistingElementHandler : ISelectionModeSetter
{
  private readonly Element _element;
  /// <summary>
  /// Tracks whether the colorizer override is applied, so that the highlight can be toggled without
  /// touching the view twice.
  /// </summary>
  private bool _isHighlighted;
  private readonly IViewColorizer _viewColorizer;
  private readonly ElementId _viewId;
  private SelectionMode _selectionMode;
}
