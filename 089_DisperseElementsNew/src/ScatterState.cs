/*
 * Keeps process-wide state for the scatter tool in static fields. Initialize reads the document's
 * categories, sets the shared tolerance, finds the solid fill pattern, optionally creates the
 * external event and wires the refresh action. Reset returns the handler flags, scale factors,
 * placed items and categories to their defaults. SetExternalEventRequest records the result of
 * raising the event, pulls Revit forward and disables the main window.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DisperseElementsNew.Common;

using
FillPatternElement = Autodesk.Revit.DB.FillPatternElement;

internal static partial class ScatterState
{
    /// <summary>
    /// The document's first solid fill pattern, or null if it has none; set by Initialize and left
    /// alone by Reset.
    /// </summary>
    public static FillPatternElement FillPattern;

    private static ExternalEventRequest externalEventRequest = ExternalEventRequest.Accepted;

    public static Size previewSize = new Size(50, 50);

    /// <summary>
    /// Marks the placeholder list entry; it differs from the -1 a FamilySymbolItem holds before its
    /// id is set.
    /// </summary>
    public static long invalidSymbolId = -2L;

    /// <summary>
    /// Reset replaces this with a new empty dictionary.
    /// </summary>
    public static Dictionary<ElementId, double> elementScaleFactors = new Dictionary<ElementId, double>();

    public static string titleText = ConstantPool.adp(469153960);

    public static string captionText = ConstantPool.adp(469153864);

    public static IList<Category> categories = new List<Category>();

    public static ExternalEventRequest GetExternalEventRequest()
    {
        ExternalEventRequest request = externalEventRequest;
        return request;
    }

    public static void SetExternalEventRequest(ExternalEventRequest request)
    {
        externalEventRequest = request; WindowInterop.RestoreRevitForeground();
        ScatterEventHandler.MainWindow?.Disable();
    }

    public static void Initialize(Document document, bool createEvent)
    {
        categories = document.Settings.Categories.Cast<Category>().ToList();
        UnitConstants.Tolerance = document.Application.ShortCurveTolerance;
        FillPattern = new FilteredElementCollector(document).OfClass(typeof(FillPatternElement)).Cast<FillPatternElement>().FirstOrDefault(PredicateCache.fillPatternPredicate ?? (PredicateCache.fillPatternPredicate = new Func<FillPatternElement, bool>(PredicateCache.instance.wq)));
        bool shouldCreateEvent = createEvent;
        // With createEvent false, the existing ScatterEvent is kept.
        if (shouldCreateEvent)
        {
            ScatterEventHandler.ScatterEvent = ExternalEvent.Create(new ScatterEventHandler(document));
        }

        // The delegate is created once and cached, so Initialize and Reset hand the same Action
        // instance to AreaEditModeController.
        Action refresh = ActionHolder.refreshAction;
        if (refresh == null)
        {
            refresh = new Action(AreaEditModeController.PickAndDeleteElements); ActionHolder.refreshAction = refresh;
        }
        AreaEditModeController.RefreshAction = refresh;
    }

    public static void Reset()
    {
        Action refresh = ActionHolder.refreshAction;
        if (refresh == null)
        {
            refresh = new Action(AreaEditModeController.PickAndDeleteElements); ActionHolder.refreshAction = refresh;
        }
        AreaEditModeController.RefreshAction = refresh;
        // Clears the picked reference, view model and window, sets every handler flag to false and
        // the mode to default; FillPattern, ScatterEvent and the tolerance are left untouched.
        ScatterEventHandler.PickedReference = null;
        ScatterEventHandler.IsEnabled = false;
        ScatterEventHandler.ViewModel = null;
        ScatterEventHandler.MainWindow = null;
        ScatterEventHandler.IsBusy = false;
        ScatterEventHandler.IsDirty = false;
        ScatterEventHandler.IsPending = false;
        ScatterEventHandler.IsWindowShown = false;
        ScatterEventHandler.CurrentMode = UIAreaScatterModes.DefaultMode;
        elementScaleFactors = new Dictionary<ElementId, double>();
        FailureSuppressor.IsEnabled = true;
        PlacementTools.PlacedItems = new List<PlacementPoint>();
        categories = new List<Category>();
    }

    [Serializable]
    private sealed partial class PredicateCache
    {
        public static Func<FillPatternElement, bool> fillPatternPredicate;

        public static readonly PredicateCache instance;

        static PredicateCache()
        {
            instance = new PredicateCache();
        }

        public PredicateCache()
        {
        }

        /// <summary>
        /// The solid fill, which the highlight overrides paint with.
        /// </summary>
        internal bool wq(FillPatternElement element) => element.GetFillPattern()?.IsSolidFill == true;
    }

    private static class ActionHolder
    {
        public static Action refreshAction;
    }
}
