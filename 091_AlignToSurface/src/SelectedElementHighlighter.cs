/*
 * Highlights one picked element in a set of views and later restores it. Highlite first records
 * each view's existing overrides for the element. It then applies the option color to the surface
 * and cut patterns, sets the solid fill pattern when a valid id is given, adds optional 50 percent
 * surface transparency, and paints the element's faces. Unhighlite reapplies the recorded
 * overrides and unpaints the faces.
 */
using AlignToSurface.Entities.SelectedElement;
using AlignToSurface.Tools;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

internal sealed class SelectedElementHighlighter : ISelectedElement
{
    private ElementId _elementId;
    private Dictionary<ElementId, OverrideGraphicSettings> _overiddenGraphicSettings;
    private readonly Reference _selectedReferense;

    public SelectedElementHighlighter(Reference selectedReferense)
    {
        _selectedReferense = selectedReferense;
        _elementId = selectedReferense.ElementId;
        _overiddenGraphicSettings = new Dictionary<ElementId, OverrideGraphicSettings>();
    }

    /// <inheritdoc/>
    public Reference Reference
    {
        get { return _selectedReferense; }
    }

    /// <inheritdoc/>
    public void Highlite(HighliteOptions options)
    {
        foreach (var currentView in options.ViewList)
        {
            // Dictionary.Add throws if this view id was already recorded, so each view is
            // highlighted once per instance. The recorded value is what Unhighlite restores.
            _overiddenGraphicSettings.Add(currentView.Id, currentView.GetElementOverrides(_elementId));

            // Get override options from Revit, the will contain values for user override, if they are provided by user
            var selectedOverrides = currentView.GetElementOverrides(_elementId);

            if (!options.SolidFillPaternId.Equals(ElementId.InvalidElementId))
                selectedOverrides.SetSurfaceForegroundPatternId(options.SolidFillPaternId); // Id of the solid fill
            selectedOverrides.SetSurfaceForegroundPatternColor(options.Color);           // color

            if (!options.SolidFillPaternId.Equals(ElementId.InvalidElementId))
                selectedOverrides.SetCutForegroundPatternId(options.SolidFillPaternId); // Id of the solid fill
            selectedOverrides.SetCutForegroundPatternColor(options.Color);

            if (options.IsSemiTransparent)
                selectedOverrides.SetSurfaceTransparency(50);

            // override the graphics settings of the element
            currentView.SetElementOverrides(_elementId, selectedOverrides);

            var element = currentView.Document.GetElement(_elementId);
            MaterialManager.PaintFaces(element);
        }
    }

    public void Unhighlite(HighliteOptions options)
    {
        foreach (var currentView in options.ViewList)
        {
            // Requires that Highlite ran for every view in the list, because an unrecorded view id
            // makes the indexer throw.
            currentView.SetElementOverrides(this._elementId, this._overiddenGraphicSettings[currentView.Id]);
        }

        // The element's document is taken from the first view, so the list must not be empty,
        // since First throws on an empty sequence.
        var firstView = options.ViewList.First();
        var document = firstView.Document;
        var element = document.GetElement(_elementId);
        MaterialManager.UnpaintFaces(element);
    }

    /// <inheritdoc/>
    public IList<Reference> GetConnectedElementReferences()
    {
        return new List<Reference>();
    }
}
