/*
 * Keeps the line scatter tool's process-wide state in static fields. This state covers the pending
 * external-event request, values read from the document (such as the solid fill pattern and the
 * short-curve tolerance), per-element widths, and the window handler's flags.
 * InitializeFromDocument fills the document values and creates the external event. ResetState
 * returns the handler and edit-mode statics to their idle values. CreateLineStyle builds a
 * throwaway Generic Models subcategory and returns its projection graphics style.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Color = Autodesk.Revit.DB.Color;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

static class AppState
{
    public static ExternalEventRequest GetPendingRequest() => m_request;
    private static ExternalEventRequest m_request = ExternalEventRequest.Accepted;
    public static Size IconSize = new Size(50, 50);
    public static long DefaultKey = -2;
    public static Dictionary<ElementId, double> ElementWidths = new();
    public static FillPatternElement SolidFillPattern;
    public static (Color, GraphicsStyle) ColorAndStyle;

    public static void SetPendingRequest(ExternalEventRequest request)
    {
        m_request = request;
        WindowNative.RestoreRevitFocus();
        WindowEventHandler.MainWindow?.Disable();
    }

    public static Color DefaultColor = new Color(0, 59, 189);
    public static int VersionYear = 2024;
    public static void InitializeFromDocument(Document doc)
    {
        // int.TryParse always overwrites VersionYear: with the parsed number on success, or with 0
        // when VersionNumber is not a plain integer, so the 2024 initializer never survives this
        // call.
        int.TryParse(doc.Application.VersionNumber, out VersionYear);

        UnitConstants.Tolerance = doc.Application.ShortCurveTolerance;
        // Picks the first fill pattern that is a solid fill; null when the document has none.
        SolidFillPattern = new FilteredElementCollector(doc).OfClass(typeof(FillPatternElement)).Cast<FillPatternElement>().FirstOrDefault(x => x.GetFillPattern().IsSolidFill);
        
        // The external event's handler is bound to this document; ReselectAction is set to
        // RequestPick here and set again by ResetState.
        WindowEventHandler.RevitEvent = ExternalEvent.Create(new WindowEventHandler(doc));
        EditModeController.ReselectAction = EditModeController.RequestPick;
    }

    /// <summary>
    /// Replaces ElementWidths with a new empty dictionary rather than clearing it, so code still
    /// holding the old dictionary keeps its entries.
    /// </summary>
    public static void ResetState()
    {
        EditModeController.ReselectAction = EditModeController.RequestPick;

        WindowEventHandler.SelectedReference = null;
        WindowEventHandler.HasSelection = false;
        WindowEventHandler.ViewModel = null;
        WindowEventHandler.MainWindow = null;
        WindowEventHandler.IsBusy = false;
        WindowEventHandler.IsPending = false;
        WindowEventHandler.IsCancelled = false;
        WindowEventHandler.IsWindowShown = false;
        WindowEventHandler.State = CommandResult.None;

        ElementWidths = new ();
        FailureSuppressor.Enabled = true;
    }

    /// <summary>
    /// Returns null when any step throws, because exceptions are swallowed; a transaction this
    /// method opened is still committed in that case.
    /// </summary>
    public static GraphicsStyle CreateLineStyle(Document doc, Color color, int lineWeight, LinePatternElement linePattern)
    {
        Transaction ts1 = new(doc);
        // Opens its own transaction only when none is open; inside a caller's transaction the
        // subcategory joins that transaction and the final HasStarted check commits nothing.
        if (!doc.IsModifiable) ts1.Start("Create GraphicsStyle");

        GraphicsStyle result = null;

        try
        {
            var curvCategory = Category.GetCategory(doc, BuiltInCategory.OST_GenericModel);
            // The GUID suffix gives every call a distinct subcategory name, so repeated calls
            // never collide with an earlier TmpCategory_ subcategory.
            var TmpCategory = doc.Settings.Categories.NewSubcategory(curvCategory, "TmpCategory_" + Guid.NewGuid().ToString());
            TmpCategory.LineColor = color;
            TmpCategory.SetLineWeight(lineWeight, GraphicsStyleType.Projection);
            ElementId linePaternElementId = LinePatternElement.GetSolidPatternId();
            // Falls back to the solid line pattern when linePattern is null or no longer valid.
            if (linePattern?.IsValidObject == true) linePaternElementId = linePattern.Id;

            TmpCategory.SetLinePatternId(linePaternElementId, GraphicsStyleType.Projection);

            result = TmpCategory.GetGraphicsStyle(GraphicsStyleType.Projection);
        }
        catch (Exception) { }

        if (ts1.HasStarted()) ts1.Commit();
        return result;
    }
}
