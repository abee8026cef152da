using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CurveDrawerNS.Entities.Data;
using CurveDrawerNS.Misc;
using CurveDrawerNS.Utils;
using Point = System.Drawing.Point;

internal sealed class CurvePickCommand : IElementSelectionFilter
{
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
    private bool curveChanged;
    private readonly IWorkflow shortEnterer;
    private readonly ChangeNotifier changeNotifier;
    private readonly OverlayController helpPanel;
    private readonly ElementFilterFactory elementFilterFactory;
    private readonly OffsetCalculator pointClosestToClickFinder;
    private int currentIndex;
    private readonly UIDocument uiDoc;


    /// <summary>
    /// Runs the whole interactive pick. The result is whether curves were obtained.
    /// </summary>
    public bool AllowSelection(CurveEndpoint endpoint)
    {
        bool curveChanged = PickWall();
        return curveChanged;
    }

    /// <summary>
    /// Every hook, handler and preview started in the try block is undone in finally. Whatever ends
    /// the pick, including cancellation, no subscriptions stay attached to the host.
    /// </summary>
    private bool PickWall()
    {
        ElementSelectionFilter cornerPointSelectionFilter;
        InputSession initialPosThread;
        CurveShape curveSnapshotBeforePickWall;
        // A new pick starts from index 0, so the first closest-point result that differs from 0 is
        // always forwarded.
        currentIndex = 0;

        curveSnapshotBeforePickWall = currContours.__n9a6f9ef244fa2432db10c3a8(app, EnvCurveType.Common);
        ElementFilter primaryFilter = elementFilterFactory.__ne028f5850d66b4e6e13b77e1();
        // The true argument inverts the category filter, so planting and site elements are
        // excluded from picking.
        var categoryFilter = new ElementMulticategoryFilter(
            new List<BuiltInCategory>
            {
                BuiltInCategory.OST_Planting,
                BuiltInCategory.OST_Site
            }, true);
        Func<Element, bool> passesFilters = element => primaryFilter.PassesFilter(element) && categoryFilter.PassesFilter(element);
        cornerPointSelectionFilter = selectionFilterFactory.__n5190d5b9988f65b9bedd195c(app, passesFilters, false);

        initialPosThread = new InputSession(new List<ArrowKey> {ArrowKey.Tab}, app.MainWindowHandle.ToInt64());
        try
        {
            envLinesPicker.Configure(true);
            initialPosThread.act();
            initialPosThread.acr(new Action(envLinesPicker.Configure));
            wallPreview.Render(true);
            wallPreview.__n21a8f5b4d2d2387d6add9043();
            inputHandler.HandleInput();
            keyHookListener.__nead7179b9f25c4cc84ff9592(new Action<Point>(inputHandler.HandleInput));
            keyHookListener.__nead7179b9f25c4cc84ff9592(new Action(cornerPointFilter));
            keyHookListener.__nead7179b9f25c4cc84ff9592(new Action<Point>(currPosToClosestPoint));
            curveSnapshotBeforePickWall.Activate();
            drawn = new List<Curve>();
            cornerPointSelectionFilter.AddCursorHandler(new Action<Reference>(envLinesPicker.Configure));
            cornerPointSelectionFilter.AddCursorHandler(new Action(inputHandler.SetCallback));
            inputHandler.HandleInput(new Action(envLinesPicker.Register));
            inputHandler.HandleInput(new Action(cornerPointSelectionFilter.ResetState));
            envLinesPicker.Configure(new Action<IList<Curve>, double?>(curveSnapshotBeforePickWall.Regenerate));
            envLinesPicker.Configure(new Action<IList<Curve>>(wallPreview.Render));
            keyHookListener.__nb896c7b15286d9dd0bd1ca31();
            initialPosThread.acr();
            // Reset before picking starts. It is set only by the hook that finishes drawing, and
            // the catch block reads it.
            curveChanged = false;
            helpPanel.__n07c32274f06dd04c3e3858ee();

            // The pick is expected to end by throwing when the drawing is finished through the
            // hook. Reaching the next line is the other way to collect the curves.
            profile.PickObject(ObjectType.PointOnElement, cornerPointSelectionFilter);
            drawn =
                envLinesPicker.Configure().Select(MoveArcZeroToMiddle).ToList();
            return true;
        }
        catch
        {
            // An exception after the user finished drawing still counts as success, and the drawn
            // curves are collected.
            bool userWasForcedToFinishPickByClickOnEnd = curveChanged;
            if (userWasForcedToFinishPickByClickOnEnd)
            {
                drawn =
                    envLinesPicker.Configure().Select(MoveArcZeroToMiddle).ToList();
                return true;
            }

            // On a real cancellation while drawing from a reference, the mode falls back to curve
            // selection.
            var canPickWall = envAppender.Apply().Equals(ModifyMode.DrawCurve) && envAppender.CurveType.Equals(EnvCurveType.FromReference);
            if (canPickWall) envAppender.Apply(ModifyMode.CurveSelection);

            return false;
        }
        finally
        {
            wallPreview.Render(false);
            helpPanel.__nb84c4b0a305772e1cbcb848b();
            keyHookListener.__ned37ed85e48a8610195dbc25(new Action(cornerPointFilter));
            keyHookListener.__ned37ed85e48a8610195dbc25(new Action<Point>(currPosToClosestPoint));
            initialPosThread.acs();
            initialPosThread.acv();
            initialPosThread.acs(new Action(envLinesPicker.Configure));
            wallPreview.Deactivate();
            keyHookListener.__n0fd449a14b45c2ad00f5e992();
            envLinesPicker.Register(new Action<IList<Curve>>(wallPreview.Render));
            keyHookListener.__ned37ed85e48a8610195dbc25(new Action<Point>(inputHandler.HandleInput));
            cornerPointSelectionFilter.RemoveCursorHandler(new Action(inputHandler.SetCallback));
            inputHandler.SetCallback(new Action(envLinesPicker.Register));
            curveSnapshotBeforePickWall.Deactivate();
            cornerPointSelectionFilter.RemoveCursorHandler(new Action<Reference>(envLinesPicker.Configure));
            envLinesPicker.Register(new Action<IList<Curve>, double?>(curveSnapshotBeforePickWall.Regenerate));
        }
    }

    /// <summary>
    /// Only notifies the picker when the closest index changes, which avoids redundant updates on
    /// every mouse move.
    /// </summary>
    private void currPosToClosestPoint(Point point)
    {
        var currIndex = FindIndexOfClosestPointExceptCurr();
        bool indexIsOld = currentIndex == currIndex;
        if (indexIsOld) return;

        currentIndex = currIndex;
        envLinesPicker.Configure(currentIndex);
    }

    /// <summary>
    /// Returns 0 when nothing has been drawn yet or there is no primary corner value.
    /// </summary>
    private int FindIndexOfClosestPointExceptCurr()
    {
        IList<Curve> currSnap = envLinesPicker.Register();
        bool nothingDrawn = currSnap == null || !currSnap.Any();
        if (nothingDrawn) return 0;

        double? primaryCornerPoint = inputAccessor.Configure();
        if (!primaryCornerPoint.HasValue) return 0;

        var returnVal = pointClosestToClickFinder.__n33d7a57f05297c3d97ad4553(uiDoc, currSnap.FirstOrDefault(),
            primaryCornerPoint.Value, Cursor.Position);
        return returnVal;
    }

    /// <summary>
    /// Finishes the drawing only when the click did not move the primary corner and at least one
    /// curve exists. The flag is set before the workflow starts, so the catch block in PickWall
    /// sees it.
    /// </summary>
    private void cornerPointFilter()
    {
        bool userPostponedToAnotherPrimaryCornerPoint = inputAccessor.Configure(Cursor.Position);
        if (userPostponedToAnotherPrimaryCornerPoint) return;

        var currSnapshot = envLinesPicker.Configure();
        var somethingWasDrawn = currSnapshot.Any();
        if (!somethingWasDrawn) return;

        curveChanged = true;
        shortEnterer.Start();
    }

    /// <summary>
    /// Arcs are passed through the helper, and other curves are returned unchanged.
    /// </summary>
    private Curve MoveArcZeroToMiddle(Curve x)
    {
        bool isArc = x is Arc;
        var returnVal = !isArc ? x : GeomUtils.MoveZeroToMiddle((Arc) x);
        return returnVal;
    }

    public IList<Curve> GetDrawn()
    {
        return drawn;
    }

    public CurveEndpoint GetEndpoint()
    {
        return CurveEndpoint.CreateEmpty();
    }

    public CurveTypeCapabilities GetEnvCurveType()
    {
        return new CurveTypeCapabilities(EnvCurveType.FromReference);
    }

    public CurveSettings GetCurveSettings()
    {
        return null;
    }
}
