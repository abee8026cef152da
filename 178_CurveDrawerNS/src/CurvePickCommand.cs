/*
 * Runs one interactive point pick on the active Revit document and turns what the user draws
 * during it into curves. PickWall wires mouse-hook events, a Tab-key input session, the preview
 * renderer and the help overlay to a curve event registry, then blocks in PickObject; afterwards
 * it reads the registry's final curves into the drawn field, which GetCurves hands out. An
 * exception from the pick, such as a cancel, is still treated as success when the hook's Finished
 * handler has already flagged finished curves. The finally block undoes the wiring on every path,
 * and the mouse-move handler tracks the nearest offset index in the shared currentIndex field.
 */
using CurveDrawerNS.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CurveDrawerNS.Entities.Data;
using CurveDrawerNS.Misc;
using Point = System.Drawing.Point;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class CurvePickCommand : IElementSelectionFilter
{
    /// <summary>
    /// Takes the document and the selection from the application and the services from the
    /// drawer's container.
    /// </summary>
    public CurvePickCommand(UIApplication uiApplication)
    {
        this.profile = uiApplication.ActiveUIDocument.Selection;
        this.selectionFilterFactory = ServiceLocator.Get<SelectionFilterFactory>();
        this.app = uiApplication;
        this.inputAccessor = ServiceLocator.Get<IPluginHost>();
        this.viewProjector = ServiceLocator.Get<IViewProjector>();
        this.currContours = ServiceLocator.Get<CurveDrawerFactory>();
        this.envAppender = ServiceLocator.Get<ICurveTypeSelector>();
        this.envLinesPicker = ServiceLocator.Get<ICurveEventRegistry>();
        this.keyHookListener = ServiceLocator.Get<MouseHookService>();
        this.inputHandler = ServiceLocator.Get<IInputHandler>();
        this.wallPreview = ServiceLocator.Get<IDrawingContextServer>();
        this.shortEnterer = ServiceLocator.Get<IWorkflow>();
        this.changeNotifier = ServiceLocator.Get<ChangeNotifier>();
        this.helpPanel = ServiceLocator.Get<OverlayController>();
        this.elementFilterFactory = ServiceLocator.Get<ElementFilterFactory>();
        this.pointClosestToClickFinder = ServiceLocator.Get<OffsetCalculator>();
        // All fields are read once here, so the command stays bound to the document that was
        // active when it was created.
        this.uiDoc = uiApplication.ActiveUIDocument;
    }

    /// <summary>
    /// Null until the first pick, set to an empty list once that pick's wiring is in place, then
    /// replaced by the final curves on success; GetCurves returns it unchanged.
    /// </summary>
    private IList<Curve> drawn;
    private readonly Selection profile;
    private readonly SelectionFilterFactory selectionFilterFactory;
    private readonly UIApplication app;
    private readonly IPluginHost inputAccessor;
    private readonly IViewProjector viewProjector;
    private readonly CurveDrawerFactory currContours;
    private readonly ICurveTypeSelector envAppender;
    private readonly ICurveEventRegistry envLinesPicker;
    private readonly MouseHookService keyHookListener;
    private readonly IInputHandler inputHandler;
    private readonly IDrawingContextServer wallPreview;
    /// <summary>
    /// Set only by cornerPointFilter when the hook finishes with curves drawn, so the catch path
    /// can keep the result instead of discarding it.
    /// </summary>
    private bool curveChanged;
    private readonly IWorkflow shortEnterer;
    private readonly ChangeNotifier changeNotifier;
    private readonly OverlayController helpPanel;
    private readonly ElementFilterFactory elementFilterFactory;
    private readonly OffsetCalculator pointClosestToClickFinder;
    /// <summary>
    /// The last offset index sent to the registry; reset to 0 on each pick so that move events
    /// forward only real changes.
    /// </summary>
    private int currentIndex;
    private readonly UIDocument uiDoc;


    /// <summary>
    /// Ignores the endpoint, runs the whole pick and returns whether curves were produced.
    /// </summary>
    public bool AllowSelection(CurveEndpoint endpoint)
    {
        // This local hides the field of the same name; it holds PickWall's return value.
        bool curveChanged = PickWall();
        return curveChanged;
    }

    private bool PickWall()
    {
        ElementSelectionFilter cornerPointSelectionFilter;
        InputSession initialPosThread;
        CurveShape curveSnapshotBeforePickWall;
        currentIndex = 0;

        // The preview shape is made before the pick, activated during it, regenerated by the
        // registry and deactivated in finally.
        curveSnapshotBeforePickWall = currContours.Create(app, EnvCurveType.Common);
        ElementFilter primaryFilter = elementFilterFactory.CreateFilter();
        // With the inverted flag set to true, Revit's multicategory filter passes elements outside
        // these two categories, so planting and site elements cannot be picked.
        var categoryFilter = new ElementMulticategoryFilter(
            new List<BuiltInCategory>
            {
                BuiltInCategory.OST_Planting,
                BuiltInCategory.OST_Site
            }, true);
        // An element has to pass both the factory's filter and the category filter to be pickable.
        Func<Element, bool> passesFilters = element => primaryFilter.PassesFilter(element) && categoryFilter.PassesFilter(element);
        cornerPointSelectionFilter = selectionFilterFactory.CreateElementSelectionFilter(app, passesFilters, false);

        // The session watches the Tab key for the main Revit window; Begin runs before the offset
        // action is attached, and finally calls End before detaching that action.
        initialPosThread = new InputSession(new List<ArrowKey> {ArrowKey.Tab}, app.MainWindowHandle.ToInt64());
        try
        {
            // All handlers have to be attached before PickObject, because that call blocks until
            // the user picks or cancels.
            envLinesPicker.Configure(true);
            initialPosThread.Begin();
            initialPosThread.Attach(new Action(envLinesPicker.ConfirmOffset));
            wallPreview.Render(true);
            wallPreview.SetDisplayOn();
            inputHandler.HandleInput();
            keyHookListener.PointChanged += new Action<Point>(inputHandler.HandleInput);
            keyHookListener.Finished += new Action(cornerPointFilter);
            keyHookListener.PointChanged += new Action<Point>(currPosToClosestPoint);
            curveSnapshotBeforePickWall.Activate();
            drawn = new List<Curve>();
            cornerPointSelectionFilter.AddCursorHandler(new Action<Reference>(envLinesPicker.Configure));
            cornerPointSelectionFilter.AddCursorHandler(new Action(inputHandler.SetCallback));
            inputHandler.HandleInput(new Action(envLinesPicker.Reset));
            inputHandler.HandleInput(new Action(cornerPointSelectionFilter.ResetState));
            envLinesPicker.Configure(new Action<IList<Curve>, double?>(curveSnapshotBeforePickWall.Regenerate));
            envLinesPicker.Configure(new Action<IList<Curve>>(wallPreview.Render));
            keyHookListener.Activate();
            initialPosThread.Attach();
            // Cleared right before the blocking pick so that only a finish during this pick
            // counts.
            curveChanged = false;
            helpPanel.Show();

            // An exception here goes to the catch block, which decides whether the drawing is
            // kept.
            profile.PickObject(ObjectType.PointOnElement, cornerPointSelectionFilter);
            // Arcs are reshaped by MoveArcZeroToMiddle; every other curve is kept as it is.
            drawn =
                envLinesPicker.GetFinalCurves().Select(MoveArcZeroToMiddle).ToList();
            return true;
        }
        catch
        {
            // A flagged finish means the pick was ended deliberately, so the curves drawn so far
            // are returned as a success.
            bool userWasForcedToFinishPickByClickOnEnd = curveChanged;
            if (userWasForcedToFinishPickByClickOnEnd)
            {
                drawn =
                    envLinesPicker.GetFinalCurves().Select(MoveArcZeroToMiddle).ToList();
                return true;
            }

            // When nothing was flagged and the selector is drawing a FromReference curve, it is
            // switched back to curve selection; the pick reports false.
            var canPickWall = envAppender.GetPickStatus().Equals(ModifyMode.DrawCurve) && envAppender.CurveType.Equals(EnvCurveType.FromReference);
            if (canPickWall) envAppender.Apply(ModifyMode.CurveSelection);

            return false;
        }
        finally
        {
            // Runs on success, rescue and failure alike, releasing hooks, handlers and the preview
            // so that nothing stays attached after the pick.
            wallPreview.Render(false);
            helpPanel.Hide();
            keyHookListener.Finished -= new Action(cornerPointFilter);
            keyHookListener.PointChanged -= new Action<Point>(currPosToClosestPoint);
            initialPosThread.Detach();
            initialPosThread.End();
            initialPosThread.Detach(new Action(envLinesPicker.ConfirmOffset));
            wallPreview.Deactivate();
            keyHookListener.Deactivate();
            envLinesPicker.Register(new Action<IList<Curve>>(wallPreview.Render));
            keyHookListener.PointChanged -= new Action<Point>(inputHandler.HandleInput);
            cornerPointSelectionFilter.RemoveCursorHandler(new Action(inputHandler.SetCallback));
            inputHandler.SetCallback(new Action(envLinesPicker.Reset));
            curveSnapshotBeforePickWall.Deactivate();
            cornerPointSelectionFilter.RemoveCursorHandler(new Action<Reference>(envLinesPicker.Configure));
            envLinesPicker.Register(new Action<IList<Curve>, double?>(curveSnapshotBeforePickWall.Regenerate));
        }
    }

    private void currPosToClosestPoint(Point point)
    {
        // Called on every mouse move; the registry is told only when the index changes, so if it
        // stays at 2 while the cursor moves, no call is made.
        var currIndex = FindIndexOfClosestPointExceptCurr();
        bool indexIsOld = currentIndex == currIndex;
        if (indexIsOld) return;

        currentIndex = currIndex;
        envLinesPicker.Configure(currentIndex);
    }

    private int FindIndexOfClosestPointExceptCurr()
    {
        // Returns 0 when there are no curves or no offset value; otherwise asks the calculator
        // using the first curve, the offset and the current screen cursor position, not the hooked
        // point.
        IList<Curve> currSnap = envLinesPicker.GetFinalCurves();
        bool nothingDrawn = currSnap == null || !currSnap.Any();
        if (nothingDrawn) return 0;

        double? primaryCornerPoint = inputAccessor.GetOffsetValue();
        if (!primaryCornerPoint.HasValue) return 0;

        var returnVal = pointClosestToClickFinder.FindOffsetIndex(uiDoc, currSnap.FirstOrDefault(),
            primaryCornerPoint.Value, Cursor.Position);
        return returnVal;
    }

    private void cornerPointFilter()
    {
        // When the accessor reports true for the cursor position, the finish is ignored and the
        // pick goes on.
        bool userPostponedToAnotherPrimaryCornerPoint = inputAccessor.Configure(Cursor.Position);
        if (userPostponedToAnotherPrimaryCornerPoint) return;

        var currSnapshot = envLinesPicker.GetFinalCurves();
        var somethingWasDrawn = currSnapshot.Any();
        if (!somethingWasDrawn) return;

        // Flags the finish for the catch block and starts the workflow, which ends the blocking
        // pick.
        curveChanged = true;
        shortEnterer.Start();
    }

    private Curve MoveArcZeroToMiddle(Curve x)
    {
        bool isArc = x is Arc;
        var returnVal = !isArc ? x : GeomUtils.MoveZeroToMiddle((Arc) x);
        return returnVal;
    }

    public IList<Curve> GetCurves()
    {
        return drawn;
    }

    public CurveEndpoint GetEndpoint()
    {
        // The endpoint, capabilities and settings are fixed values: an empty endpoint,
        // FromReference capabilities and no settings.
        return CurveEndpoint.CreateEmpty();
    }

    public CurveTypeCapabilities GetCapabilities()
    {
        return new CurveTypeCapabilities(EnvCurveType.FromReference);
    }

    public CurveSettings GetCurveSettings()
    {
        return null;
    }
}
