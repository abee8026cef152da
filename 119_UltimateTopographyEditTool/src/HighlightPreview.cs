/*
 * Previews the points of a selected topography element at a raised height as transient point
 * graphics. The constructor reads the element's coordinates once. Highlight turns on element
 * highlighting and displays an upper set of points shifted up by the height increment; for a
 * nonzero increment it also builds a lower set at the original heights. Update rebuilds the upper
 * set for a new increment and shows or rebuilds the lower one. ClearHighlight hides both sets
 * through __graphicsDisplayer and turns highlighting off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class HighlightPreview
{
    private Document __document;
    private IList<XYZ> __coordinates;
    private UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS.IInterfaceManager __interfaceManager;
    private IElementPointProvider __topographySurfaceCoordinatesExtractor;
    private Reference __topographySurfaceSelectionReference;
    private IList<IProfilePoint> __highlightedCoordinatesLowerThanBuildingPad;
    private IList<IProfilePoint> __highlightedCoordinatesHigherThanBuildingPad;
    private IPointFactory __geometryCreator;
    private ICurveWriter __graphicsDisplayer;
    private bool _highlightingStarted;

    public HighlightPreview(Document document, Reference topographySurfaceSelectionReference)
    {
        SetHighlightingState(false);
        SetCommonFields(document, topographySurfaceSelectionReference);
        // GetTopographySurfaceCoordinates reads __document and
        // __topographySurfaceCoordinatesExtractor, so it runs after SetCommonFields. The
        // coordinates read here serve every later Highlight and Update.
        var coordinates = GetTopographySurfaceCoordinates(topographySurfaceSelectionReference);
        __coordinates = coordinates;
    }

    public bool GetHighlighted()
    {
        return _highlightingStarted;
    }

    private void SetHighlightingState(bool value)
    {
        _highlightingStarted = value;
    }

    private IList<XYZ> GetTopographySurfaceCoordinates(Reference reference)
    {
        var topographySurface = __document.GetElement(reference);
        return __topographySurfaceCoordinatesExtractor.GetCoordinates(topographySurface);
    }

    public void Highlight(double heightIncrement)
    {
        SetHighlightingSettings();
        // A near-zero increment (absolute value under 0.001, e.g. 0.0005) builds no lower set. In
        // that case the lower set stays null until Update builds it.
        if (!HeightIncrementEqualToZero(heightIncrement)) 
            CreateHighlightedCoordinates();
        HighlightCoordinatesHigherThanAssociatedBuildingPad(heightIncrement);
        SetHighlightingState(true);
    }

    private void HighlightCoordinatesHigherThanAssociatedBuildingPad(double heightIncrement)
    {
        __highlightedCoordinatesHigherThanBuildingPad = CreateHighlightedCoordinatesHigherThanAssociatedBuildingPad(heightIncrement);
        DisplayGraphics(__highlightedCoordinatesHigherThanBuildingPad);
    }

    public void Update(double heightIncrement)
    {
        // Both sets are hidden first, so the old upper points do not stay on screen after the
        // upper list is replaced.
        HideGraphics(__highlightedCoordinatesHigherThanBuildingPad);
        HideGraphics(__highlightedCoordinatesLowerThanBuildingPad);
        HighlightCoordinatesHigherThanAssociatedBuildingPad(heightIncrement);
        // The lower set is rebuilt only when it is not shown; otherwise it is shown again after
        // the hide above. For a near-zero increment it is hidden at the end, which leaves only the
        // upper points, now at the original heights.
        if (!LowerCoordinatesDisplayed()) 
            CreateHighlightedCoordinates();
        else
            DisplayGraphics(__highlightedCoordinatesLowerThanBuildingPad);
        if (HeightIncrementEqualToZero(heightIncrement)) 
            HideGraphics(__highlightedCoordinatesLowerThanBuildingPad);
    }

    private bool LowerCoordinatesDisplayed()
    {
        // The result is the bool that Display() returns for the first lower point; a null or empty
        // set counts as not displayed.
        return ((IEditCommand)__highlightedCoordinatesLowerThanBuildingPad?.FirstOrDefault())?.Display() ?? false;
    }

    private bool HeightIncrementEqualToZero(double heightIncrement)
    {
        var precision = 0.001;
        return Math.Abs(heightIncrement) < precision;
    }

    private void DisplayGraphics(IList<IProfilePoint> highlightedCoordinatesHigherThanBuildingPad)
    {
        foreach (var transientGraphic in highlightedCoordinatesHigherThanBuildingPad)
        {
            ((IEditCommand)transientGraphic).Display();
        }
    }

    private IList<IProfilePoint> CreateHighlightedCoordinatesHigherThanAssociatedBuildingPad(double heightIncrement)
    {
        // Shifts every coordinate up along Z: with an increment of 0.5, (1, 2, 3) becomes (1, 2,
        // 3.5).
        var transform = Transform.CreateTranslation(XYZ.BasisZ * heightIncrement);
        var coordinatesHigherThanBuildingPad = __coordinates.Select(transform.OfPoint).ToList();
        var transientGraphics = coordinatesHigherThanBuildingPad.Select(CreateTransientGraphic).ToList();
        return transientGraphics;
    }

    private void CreateHighlightedCoordinates()
    {
        __highlightedCoordinatesLowerThanBuildingPad = __coordinates.Select(CreateTransientGraphic).ToList();
        
        foreach (var transientGraphic in __highlightedCoordinatesLowerThanBuildingPad)
        {
            // The lower points differ from the upper ones only by the Reverse() call on each.
            transientGraphic.Reverse();
        }
    }

    private void SetHighlightingSettings()
    {
        __interfaceManager.SetHighlightingSettings(__topographySurfaceSelectionReference.ElementId);
    }

    public void ClearHighlight()
    {
        ClearHighlightingSettings();
        HideGraphics(__highlightedCoordinatesLowerThanBuildingPad);
        HideGraphics(__highlightedCoordinatesHigherThanBuildingPad);
        SetHighlightingState(false);
    }

    private void HideGraphics(IList<IProfilePoint> highlightedCoordinatesLowerThanBuildingPad)
    {
        // The lower set is null until it is first built.
        if (highlightedCoordinatesLowerThanBuildingPad == null)
            return;
        __graphicsDisplayer.WriteProfilePoints(__document, highlightedCoordinatesLowerThanBuildingPad);
    }

    private void ClearHighlightingSettings()
    {
        __interfaceManager.ClearHighlightSettings(__topographySurfaceSelectionReference.ElementId);
    }

    public IList<IProfilePoint> GetActiveLayers()
    {
        // Call after Highlight, because the upper set is null before it. An empty upper set, which
        // comes only from an empty coordinate list, falls back to the lower set.
        if (!__highlightedCoordinatesHigherThanBuildingPad.Any())
            return __highlightedCoordinatesLowerThanBuildingPad;
        
        return __highlightedCoordinatesHigherThanBuildingPad;
    }

    private IProfilePoint CreateTransientGraphic(XYZ primitive)
    {
        return __geometryCreator.CreateTransientPoint(__document, primitive, true);
    }
}
