/*
 * Opens a sketch-editing session for a Toposolid or Floor from Revit's external-event context.
 * Link must run first to create the ExternalEvent; LinkTo stores the element id and name holder
 * and raises it, and Execute later reads those fields. Execute captures the active document, shuts
 * down the lifecycle handler, shows the sketch, hands the element's sketch profile curves and a
 * multiple flag to the inner line setter, brackets a second ShowSketch with a view save and
 * restore, then sets the edit mode to EditSketch.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class SketchEditHandler : IElementLinker4 , Autodesk.Revit.UI.IExternalEventHandler {
  private readonly IViewController viewController;
  private readonly UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS.IViewNavigator viewNavigator;
  private readonly IInnerLineSetter innerLineSetter;
  private readonly ILifecycleHandler lifecycleHandler;
  private Autodesk.Revit.UI.ExternalEvent externalEvent;
  private ElementId elementId;
  private NameHolder nameHolder;
  private Document document;

  public SketchEditHandler( IViewController viewController, UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS.IViewNavigator viewNavigator, IInnerLineSetter innerLineSetter, ILifecycleHandler lifecycleHandler ) {
    this.viewController = viewController;
    this.viewNavigator = viewNavigator;
    this.innerLineSetter = innerLineSetter;
    this.lifecycleHandler = lifecycleHandler;
  }

  public void Link() {
    this.externalEvent = Autodesk.Revit.UI.ExternalEvent.Create( this );
  }

  /// <summary>
  /// Ignored when Link has not run or a request is still pending, so a second call before Execute
  /// neither overwrites the stored element id and name holder nor raises again.
  /// </summary>
  public void LinkTo( ElementId elementId, NameHolder nameHolder ) {
    if ( this.externalEvent == null )
      return;
    if ( this.externalEvent.IsPending )
      return;
    this.elementId = elementId;
    this.nameHolder = nameHolder;
    this.externalEvent.Raise();
  }

  public void Execute( Autodesk.Revit.UI.UIApplication application ) {
    // Must come first, because IsValidElement and GetSketch read this.document.
    this.CaptureDocument( application );
    this.lifecycleHandler.Shutdown();
    // When ShowSketch returns false, any open sketch is closed and nothing after this runs:
    // curves, flag, view state and edit mode are left as they were.
    if ( !this.viewController.ShowSketch( this.nameHolder ) ) {
      if ( this.viewController.IsSketchOpen() )
        this.viewController.CloseSketch();
      return;
    }

    this.ApplySketchCurves( this.elementId );
    this.ApplyMultipleFlag();
    // Save and Restore bracket the second ShowSketch call below.
    this.viewNavigator.Save( application.ActiveUIDocument );

    this.viewController.ShowSketch( this.nameHolder );

    this.viewNavigator.Restore();
    ServiceContainer.Current().SetEditMode( SketchEditMode.EditSketch );
  }

  private void ApplyMultipleFlag() {
    // True only when the count exceeds 2: a count of 3 gives true, a count of 2 gives false.
    bool hasMultiple = this.viewController.GetCount( this.nameHolder ) > 2;
    this.innerLineSetter.SetMultiple( hasMultiple );
  }

  private void ApplySketchCurves( ElementId elementId ) {
    IList<Curve> curves = this.GetSketchCurves( elementId );
    this.innerLineSetter.SetCurves( curves );
  }

  /// <summary>
  /// Returns an empty list for an invalid id, an element that is missing or no longer valid, or one
  /// that is neither Toposolid nor Floor, so SetCurves always receives a list.
  /// </summary>
  private IList<Curve> GetSketchCurves( ElementId elementId ) {
    if ( !this.IsValidElement( elementId ) )
      return new List<Curve>();
    Sketch sketch = this.GetSketch( elementId );
    if ( sketch == null )
      return new List<Curve>();
    // Flattens every loop of the profile into one list, so loop boundaries are lost: loops of 4
    // and 3 curves yield 7 curves.
    return sketch.Profile.Cast<CurveArray>().SelectMany( curveArray => curveArray.Cast<Curve>() ).ToList();
  }

  private Sketch GetSketch( ElementId elementId ) {
    Element element = this.document.GetElement( elementId );
    if ( element is Toposolid toposolid )
      return this.document.GetElement( toposolid.SketchId ) as Sketch;
    if ( element is Floor floor )
      return this.document.GetElement( floor.SketchId ) as Sketch;
    return null;
  }

  private void CaptureDocument( Autodesk.Revit.UI.UIApplication application ) {
    this.document = application.ActiveUIDocument.Document;
  }

  private bool IsValidElement( ElementId elementId ) {
    if ( elementId.Equals( ElementId.InvalidElementId ) )
      return false;
    // A missing element makes the lookup null, which the null-coalescing turns into false.
    return this.document.GetElement( elementId )?.IsValidObject ?? false;
  }

  public string GetName() { return StringResolver.Lookup2( -1193608172 ); }
}
