/*
 * Lets the user draw curves on a horizontal plane at the edited element's level, then writes the
 * result back through the inner line setter. Run controls the whole session. It binds the active
 * document, hides the tool view, and saves the current curves. Outside edit-sketch mode it
 * switches those curves to hidden lines and hides the work planes of accepted views. After the
 * drawing provider returns, it applies either the drawn or the saved curves in one transaction and
 * restores the views and UI. The remaining public members forward undo, redo and stop requests to
 * the drawing provider when a manager is present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurveDrawerNS.Entities.SelectionProviderNS;
using UltimateTopographyEditTool.Common.EnumsNS;
using XYZ = Autodesk.Revit.DB.XYZ;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

#nullable disable
internal sealed partial class CurveDrawingCommand : IAppHost
{
  private readonly IOptionsHolder optionsHolder;
  private readonly ElementFilterSource elementFilter;
  private readonly IToolCommandHandler2 commandHandler;
  private readonly IProfileEditor profileEditor;
  /// <summary>
  /// These two fields are set only by SetApplication at the start of Run, so any helper that reads
  /// them is valid only once Run has begun.
  /// </summary>
  private Autodesk.Revit.UI.UIApplication uiApplication;
  private Document document;
  private IElementEditor elementEditor;
  private IInnerLineSetter innerLineSetter;
  private IToolViewController toolViewController;
  private IViewController viewController;
  /// <summary>
  /// Most public members reach this through ?. and so do nothing, or return false, while it is
  /// null; GetUserControls has no such guard and needs it set.
  /// </summary>
  private CurveDrawerNS.PublicClassesNS.CurveDrawerManager curveDrawerManager;
  private ISettingsStore settingsStore;

  public CurveDrawingCommand(IOptionsHolder optionsHolder, ElementFilterSource elementFilter, IToolCommandHandler2 commandHandler, IProfileEditor profileEditor)
  {
    this.optionsHolder = optionsHolder;
    this.elementFilter = elementFilter;
    this.commandHandler = commandHandler;
    this.profileEditor = profileEditor;
  }

  private void ResetOptions() => this.optionsHolder.ResetOptions();

  /// <summary>
  /// Runs one drawing session. The steps before Start prepare the view and the steps after it undo
  /// that preparation, so the two halves must be kept in matching order.
  /// </summary>
  public void Run(Autodesk.Revit.UI.UIApplication application)
  {
    // Must run first because GetWorkPlaneViews, GetLevelElevation and every transaction below use
    // the document taken from the application here.
    this.SetApplication(application);
    this.HideToolView();
    // The existing curves are read before drawing starts so that they can be restored when the
    // drawing ends other than by Done.
    IList<Curve> existingCurves = this.GetExistingCurves();
    // The plane is built before any transaction, from the level elevation only, so it does not
    // depend on the line-style change made below.
    Plane sketchPlane = this.CreateSketchPlane();
    // Inside edit-sketch mode the line style and work planes are left as they are; outside it both
    // are changed together in one committed transaction.
    if (!this.IsInEditSketchMode())
    {
      using (Transaction transaction = new Transaction(this.document))
      {
        transaction.Start(StringResolver.Lookup2(-1193607796));
        this.SetHiddenLineStyle();
        this.HideWorkPlanes();
        transaction.Commit();
      }
    }
    this.ShowAllOptions();
    this.commandHandler.__n3de52263aa14089cebe5bed1();
    // The returned result carries the exit type that selects one of the branches below, and the
    // drawn curves used when that exit is Done.
    CurveDrawingResult result = this.curveDrawerManager.CurveDrawerSelectionProvider.Start(application, existingCurves, sketchPlane);
    // On Escape, the drawn curves are dropped: the original curves are set back in their sketch
    // line style and the work planes are shown again, in the else branch below.
    if (!result.ExitType.Equals((object) CurveDrawerNS.Misc.ExitType.ByEscape))
    {
      this.innerLineSetter.__nfb6fa0a3d09dc47fe505c587(true);
      // Only a Done exit keeps the drawn curves; every other non-Escape exit writes the saved
      // curves back unchanged.
      IList<Curve> list = result.ExitType.Equals((object) CurveDrawerNS.Misc.ExitType.ByDone) ? result.Curves : existingCurves;
      using (Transaction transaction = new Transaction(this.document))
      {
        transaction.Start(StringResolver.Lookup2(-1193607806));
        // Curves and work-plane visibility are changed in the same transaction, so they are
        // committed together.
        this.ApplyCurves(list);
        this.ShowWorkPlanes();
        transaction.Commit();
      }
      this.viewController.__n2205157a783e2b295281dc6a();
    }
    else
    {
      using (Transaction transaction = new Transaction(this.document))
      {
        transaction.Start(StringResolver.Lookup2(-1193607806));
        this.ApplyCurves(existingCurves);
        this.ShowWorkPlanes();
        transaction.Commit();
      }
    }
    if (this.ShouldRefreshSurface())
      this.RefreshSurface();
    // Shows the tool view hidden at the start and hides the options shown before drawing,
    // reversing the setup steps.
    this.ShowToolView();
    this.HideAllOptions();
  }

  private void RefreshSurface()
  {
    (this.profileEditor.__nb9b2824a96fc6bfdfe7d3d05() as TopographyMeshEditor)?.__nf1bd3fa1826a3db08af790bc();
    this.uiApplication.ActiveUIDocument.UpdateAllOpenViews();
  }

  private bool ShouldRefreshSurface() => false;

  private void ShowWorkPlanes()
  {
    // When no open view passes the filters there is nothing to show, so the loop is skipped.
    IList<Autodesk.Revit.DB.View> views = this.GetWorkPlaneViews();
    if (!Enumerable.Any<Autodesk.Revit.DB.View>((IEnumerable<Autodesk.Revit.DB.View>) views))
      return;
    foreach (Autodesk.Revit.DB.View view in (IEnumerable<Autodesk.Revit.DB.View>) views)
      view.ShowActiveWorkPlane();
  }

  private void HideWorkPlanes()
  {
    IList<Autodesk.Revit.DB.View> views = this.GetWorkPlaneViews();
    if (!Enumerable.Any<Autodesk.Revit.DB.View>((IEnumerable<Autodesk.Revit.DB.View>) views))
      return;
    foreach (Autodesk.Revit.DB.View view in (IEnumerable<Autodesk.Revit.DB.View>) views)
      view.HideActiveWorkPlane();
  }

  private IList<Autodesk.Revit.DB.View> GetWorkPlaneViews()
  {
    // Maps each open UI view to its element and casts it to View; Enumerable.Cast throws if an
    // element is not a View. Each view is then paired with its sketch-grid element, or null. The
    // pairs pass the cached predicate and then IsAcceptedElement, and the cached selector projects
    // each surviving pair to the returned list.
    return Enumerable.ToList<Autodesk.Revit.DB.View>(Enumerable.Select<(Autodesk.Revit.DB.View, Element), Autodesk.Revit.DB.View>(Enumerable.Where<(Autodesk.Revit.DB.View, Element)>(Enumerable.Where<(Autodesk.Revit.DB.View, Element)>(Enumerable.Select<Autodesk.Revit.DB.View, (Autodesk.Revit.DB.View, Element)>(Enumerable.Cast<Autodesk.Revit.DB.View>((System.Collections.IEnumerable) Enumerable.Select<UIView, Element>((IEnumerable<UIView>) this.uiApplication.ActiveUIDocument.GetOpenUIViews(), new Func<UIView, Element>(this.GetViewElement))), new Func<Autodesk.Revit.DB.View, (Autodesk.Revit.DB.View, Element)>(this.PairWithWorkPlane)), CurveDrawingCommand.ViewDelegateCache.ElementFilterPredicate ?? (CurveDrawingCommand.ViewDelegateCache.ElementFilterPredicate = new Func<(Autodesk.Revit.DB.View, Element), bool>(CurveDrawingCommand.ViewDelegateCache.Instance.fij))), new Func<(Autodesk.Revit.DB.View, Element), bool>(this.IsAcceptedElement)), CurveDrawingCommand.ViewDelegateCache.ViewSelector ?? (CurveDrawingCommand.ViewDelegateCache.ViewSelector = new Func<(Autodesk.Revit.DB.View, Element), Autodesk.Revit.DB.View>(CurveDrawingCommand.ViewDelegateCache.Instance.lth))));
  }

  private Element GetWorkPlaneElement(Autodesk.Revit.DB.View view)
  {
    // The filter's second argument false keeps elements of the sketch-grid category rather than
    // excluding them. FirstOrDefault yields null when the view has no such dependent element.
    return Enumerable.FirstOrDefault<Element>(Enumerable.Select<ElementId, Element>((IEnumerable<ElementId>) view.GetDependentElements((ElementFilter) new ElementCategoryFilter(BuiltInCategory.OST_IOSSketchGrid, false)), new Func<ElementId, Element>(this.document.GetElement)));
  }

  private void HideAllOptions() => this.optionsHolder.SetHiddenForAll(true);

  private void ShowAllOptions() => this.optionsHolder.SetHiddenForAll(false);

  private void SetHiddenLineStyle()
  {
    this.innerLineSetter.SetLineStyle(InnerLineStyle.HiddenLine);
  }

  private void HideToolView() => this.toolViewController.ShowView(false);

  private void ShowToolView() => this.toolViewController.ShowView(true);

  private void ApplyCurves(IList<Curve> curves)
  {
    this.innerLineSetter.SetCurves(curves, true);
  }

  private Plane CreateSketchPlane()
  {
    double elevation = this.GetLevelElevation();
    // The plane is horizontal and passes through the level height; an elevation of 10 gives origin
    // (0, 0, 10) and normal (0, 0, 1).
    return Plane.CreateByNormalAndOrigin(XYZ.BasisZ, XYZ.BasisZ * elevation);
  }

  private double GetLevelElevation()
  {
    ElementId levelId = this.elementEditor.__n1d221393e0b62683cbaf4005().fwr();
    // If the id does not resolve to a Level, the plane falls back to elevation 0.
    return this.document.GetElement(levelId) is Level element ? element.ProjectElevation : 0.0;
  }

  private IList<Curve> GetExistingCurves() => this.innerLineSetter.__nfb6fa0a3d09dc47fe505c587();

  private void SetApplication(Autodesk.Revit.UI.UIApplication application)
  {
    this.uiApplication = application;
    this.document = application.ActiveUIDocument.Document;
  }

  public void StopDrawing()
  {
    this.curveDrawerManager?.CurveDrawerSelectionProvider.StopDrawing();
  }

  public IList<UserControl> GetUserControls()
  {
    return (IList<UserControl>) new List<UserControl>()
    {
      this.curveDrawerManager.MainUserControl,
      this.curveDrawerManager.AdditionalUserControl
    };
  }

  public void Configure(
    Action undoAction,
    Action redoAction,
    Action changedAction,
    Func<int> getIndex,
    Action<int> setIndex,
    Func<int> getUndoCount,
    Func<int> getRedoCount)
  {
    // The callbacks are forwarded in a different order from this method's parameters:
    // changedAction goes first, then undo and redo, then the index and count functions.
    this.curveDrawerManager?.CurveDrawerSelectionProvider?.SetUndoRedoActions(changedAction, undoAction, redoAction, getIndex, setIndex, getUndoCount, getRedoCount);
  }

  public void Undo()
  {
    this.curveDrawerManager?.CurveDrawerSelectionProvider?.UndoLast();
  }

  public void Startup()
  {
    this.curveDrawerManager?.CurveDrawerSelectionProvider?.RedoLast();
  }

  public bool IsInEditSketchMode()
  {
    // A missing manager counts as not being in edit-sketch mode, which makes Run take the branch
    // that hides the work planes.
    return this.curveDrawerManager?.CurveDrawerSelectionProvider.IsInEditSketchMode() ?? false;
  }

  public void Suspend()
  {
    this.curveDrawerManager?.CurveDrawerSelectionProvider.StopAfterFinish();
  }

  public void Resume() => this.curveDrawerManager?.Finalise();

  private Element GetViewElement(UIView uiView) => this.document.GetElement(uiView.ViewId);

  private (Autodesk.Revit.DB.View, Element) PairWithWorkPlane(Autodesk.Revit.DB.View view)
  {
    return (view, this.GetWorkPlaneElement(view));
  }

  private bool IsAcceptedElement((Autodesk.Revit.DB.View, Element) pair)
  {
    return this.elementFilter.__n49f7ff41d8bb1999574d4d16(pair.Item2);
  }

  [Serializable]
  private sealed partial class ViewDelegateCache
  {
    public static readonly CurveDrawingCommand.ViewDelegateCache Instance = new CurveDrawingCommand.ViewDelegateCache();
    public static Func<(Autodesk.Revit.DB.View, Element), bool> ElementFilterPredicate;
    public static Func<(Autodesk.Revit.DB.View, Element), Autodesk.Revit.DB.View> ViewSelector;
  }
}
