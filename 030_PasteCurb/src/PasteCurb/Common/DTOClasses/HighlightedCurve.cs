/*
 * Tracks which ranges of one curve are highlighted, as HighlightedPart objects holding normalized
 * parameters, and keeps a shape per part through its CreateDirShape and DeleteDirShape calls.
 * Highlight merges a new range with the parts it touches, and Unhighlight clears them all.
 * ReHighlight rebuilds shapes for the stored parts, and GetCurbCurves turns each part into a
 * CurbCurve tagged with the host id.
 */
using Autodesk.Revit.DB;
using PasteCurb.Utils.CurvesSplitterNS;
using System.Collections.Generic;
using System.Linq;

namespace PasteCurb.Common.DTOClasses;

public class HighlightedCurve
{
    private readonly Curve _curve;
    private IList<HighlightedPart> _highlightedParts;
    private ElementId _hostId;
    
    
    public HighlightedCurve(Curve curve, ElementId hostId)
    {
        _curve = curve;
        _highlightedParts = new List<HighlightedPart>();
        _hostId = hostId;
    }

    public Curve Curve => _curve;
    public bool IsAnyPartHighlighted => _highlightedParts.Any();

    public bool IsFullyHighlighted()
    {
        return _highlightedParts.Count == 1
               && _highlightedParts[0].IsFull();
    }

    public void Highlight(double start, double end)
    {
        // Ends that fall inside an existing part snap outward to that part's bounds, which merges
        // the ranges: with a part [0.2, 0.5], Highlight(0.4, 0.8) builds the new part [0.2, 0.8].
        double normalizedStart = _highlightedParts.FirstOrDefault(highPart => highPart.Contains(start))?.Start ?? start;
        double normalizedEnd = _highlightedParts.FirstOrDefault(highPart => highPart.Contains(end))?.End ?? end;

        const double epsilon = 1e-10;
        // Empty or reversed ranges, such as a start equal to the end, change nothing.
        if (normalizedStart + epsilon >= normalizedEnd)
            return;

        var newPart = new HighlightedPart(normalizedStart, normalizedEnd);

        var newCurve = MakeHighlightedCurve(newPart);
        // The curve is built before the list is touched, so a failed split leaves the existing
        // parts and shapes as they were.
        if (newCurve == null) return;
        
        var partsWithinNewPart = _highlightedParts
            .Where(newPart.IsSurround)
            .ToList();

        _highlightedParts = _highlightedParts
            .Except(partsWithinNewPart)
            .ToList();

        _highlightedParts.Add(newPart);


        // Shapes of the replaced parts are removed before the new part gets its shape.
        foreach (var partsWithin in partsWithinNewPart)
        {
            partsWithin.DeleteDirShape();
        }
        
        newPart.CreateDirShape(newCurve);
    }

    private IList<Curve> GetHighlightedCurves()
    {
        return _highlightedParts
            .Select(MakeHighlightedCurve)
            .ToList();
    }

    private Curve MakeHighlightedCurve(HighlightedPart part)
    {
        if (part.IsFull())
            return Curve;

        // Parameters are normalized, as the true argument to Evaluate states. The curve is split
        // at the start point, using the whole curve when that split returns null, and the result
        // is then split at the end point; that final split may return null.
        var start = Curve.Evaluate(part.Start, true);
        var end = Curve.Evaluate(part.End, true);
        return CurvesSplitter.MakeSplit(
            CurvesSplitter.MakeSplit(Curve, start, 1) ?? Curve, end, 0);
    }

    public void Unhighlight()
    {
        foreach (var highlightPart in _highlightedParts)
        {
            highlightPart.DeleteDirShape();
        }
        
        _highlightedParts = new List<HighlightedPart>();
    }

    /// <summary>
    /// Stored parts are left as they are; CreateDirShape is only called again for each one with a
    /// freshly built curve.
    /// </summary>
    public void ReHighlight()
    {
        foreach (var highlightPart in _highlightedParts)
        {
            var newCurve = MakeHighlightedCurve(highlightPart);
            highlightPart.CreateDirShape(newCurve);
        }
    }

    public IList<CurbCurve> GetCurbCurves()
    {
        return GetHighlightedCurves()
            .Select(GetCurveElementIdPair)
            .ToList();
    }

    private CurbCurve GetCurveElementIdPair(Curve c)
    {
        return new CurbCurve(_hostId, c);
    }
}
