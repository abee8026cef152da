/*
 * Marks elements by giving them selection-coloured graphic overrides in the active view, and later
 * removes those overrides from every open view. HideElements applies the override and records each
 * id; ClearHiddenElements resets every recorded id and starts a fresh list, so the two are called
 * as a pair on the same instance. Colours come from the application's selection colour options,
 * and the surface uses the document's first solid fill pattern.
 */
namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal class ElementOverrideManager
{
    private Document document;
    /// <summary>
    /// Ids recorded by HideElement, including ones that were skipped as invalid or whose view
    /// refused overrides; duplicates are kept.
    /// </summary>
    private List<ElementId> hiddenIds;

    public ElementOverrideManager(Document document)
    {
        this.document = document;
        hiddenIds = new List<ElementId>();
    }

    internal void ClearHiddenElements()
    {
        // The reset covers all open views, not only the view that was active when the override was
        // applied, so switching views in between leaves no override behind.
        foreach (var id in hiddenIds)
        {
            TryResetOverride(id);
        }

        hiddenIds = new List<ElementId>();
    }

    internal void HideElements(List<ElementId> ids)
    {
        foreach (var id in ids)
        {
            HideElement(id);
        }
    }

    private void HideElement(ElementId id)
    {
        TryApplySelectionOverride(id);
        // The id is recorded even when no override was applied; the reset path skips the same
        // invalid ids.
        hiddenIds.Add(id);
    }

    private void ApplySelectionOverride(ElementId id)
    {
        // Only the active graphical view gets the override, and a view that disallows overrides is
        // left untouched.
        var view = new UIDocument(document).ActiveGraphicalView;
        if (!view.AreGraphicsOverridesAllowed())
        {
            return;
        }

        // Starts from the element's current overrides, so settings not changed below are kept.
        var ogs = view.GetElementOverrides(id);

        // Apply selection color tha same as in "Element Selected"
        ApplySelectionColor(ogs);
        ogs.SetHalftone(false);

        view.SetElementOverrides(id, ogs);
    }

    private void TryApplySelectionOverride(ElementId id)
    {
        if (id == null || id == ElementId.InvalidElementId)
        {
            return;
        }

        ApplySelectionOverride(id);
    }

    private void TryResetOverride(ElementId id)
    {
        if (id == null || id == ElementId.InvalidElementId)
        {
            return;
        }

        ResetOverride(id);
    }

    private void ResetOverride(ElementId id)
    {
        foreach (var uiView in new UIDocument(document).GetOpenUIViews().ToList())
        {
            var view = document.GetElement(uiView.ViewId) as Autodesk.Revit.DB.View;
            if (view.AreGraphicsOverridesAllowed())
            {
                // A fresh OverrideGraphicSettings carries no overrides, so this removes every
                // override on the element in that view, including any that existed before
                // HideElements.
                view.SetElementOverrides(id, new OverrideGraphicSettings());
            }
        }
    }

    private void ApplySelectionColor(OverrideGraphicSettings ogs)
    {
        var (selColor, bgColor, semitrans) = GetSelectionColors();
        var fillPatId = GetSolidFillPatternId();

        // Apply selection color tha same as in "Element Selected"
        ogs.SetProjectionLineColor(selColor);
        // Foreground and background surface patterns both use the selection colour and the solid
        // fill, so the surface shows as one solid block of that colour.
        ApplySurfacePattern(ogs, (selColor, bgColor, semitrans), fillPatId);
        // Follows the semitransparent-selection option by turning on halftone.
        if (semitrans)
        {
            ogs.SetHalftone(true);
        }
    }

    private void ApplySurfacePattern(OverrideGraphicSettings ogs, (Color selColor, Color bgColor, bool semitrans) values, ElementId fillPatId)
    {
        ogs.SetSurfaceBackgroundPatternColor(values.selColor);
        ogs.SetSurfaceForegroundPatternColor(values.selColor);
        ogs.SetSurfaceBackgroundPatternId(fillPatId);
        ogs.SetSurfaceForegroundPatternId(fillPatId);
    }

    private (Color selColor, Color bgColor, bool semitrans) GetSelectionColors()
    {
        return ReadColorOptions();
    }

    private (Color selColor, Color bgColor, bool semitrans) ReadColorOptions()
    {
        var colorOptions = ColorOptions.GetColorOptions();

        return (colorOptions.SelectionColor, colorOptions.BackgroundColor, colorOptions.SelectionSemitransparent);
    }

    private ElementId GetSolidFillPatternId()
    {
        var fill = new FilteredElementCollector(document)
            .OfClass(typeof(FillPatternElement))
            .Cast<FillPatternElement>()
            .FirstOrDefault(e => e.GetFillPattern().IsSolidFill);

        // InvalidElementId when the document has no solid fill pattern.
        return fill?.Id ?? ElementId.InvalidElementId;
    }

    private bool IsValidElement(Element element)
    {
        // True only for a non-null, still-valid element with a real id.
        return element != null
            && element.IsValidObject
            && !element.Id.Equals(ElementId.InvalidElementId);
    }
}
