/*
 * Wraps a picked Revit reference, either a curve element or an element marked in the CAD fake
 * storage, as a highlightable item that turns its curves into topo points. The constructor saves
 * the element's graphic overrides in each active view that allows them, and collects the curves
 * once. Highlighting tessellates those curves, keeps one point per cluster closer than
 * XYZComparer.TOLERANCE, deletes the rejected points and highlights the rest. Unhighlight puts
 * back the saved overrides and deletes the points. Reference must be set first in the constructor,
 * because CreateDictionary and GetCurves both read it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.DTO;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.CadFakeElementStorageNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.CurveTesselatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsDeleterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.AddLinesNS.HighlightElement;

internal class OverridableElement : IHighlightElement
{
    /// <summary>
    /// Keyed by view id and holding the overrides as they were before any highlight, so
    /// ReturnInitialOverrides can put them back.
    /// </summary>
    private Dictionary<ElementId, OverrideGraphicSettings> _initialSettingsDictionary;
    private IList<ITopoPoint> _topoPoints;
    private readonly IList<Curve> _curves;
    private readonly ITopoPointsDeleter 
        _topoPointsDeleter;

    public OverridableElement(Reference reference)
    {
        Reference = reference;
        _topoPoints = new List<ITopoPoint>();
        _initialSettingsDictionary = CreateDictionary();
        // Curves are read only here, so RecalculatePoints tessellates this same set even if the
        // element changes later.
        _curves = GetCurves();
        IsHighlighted = false;
        _topoPointsDeleter = IoCContainer
            .ResolveMain<ITopoPointsDeleter>();
    }

    private IList<Curve> GetCurves()
    {
        Element element = IoCContainer.CurrentState.Document.GetElement(Reference);

        if (element is CurveElement curveElement)
        {
            return new List<Curve>() { curveElement.GeometryCurve };
        }
        
        if (IoCContainer
            .ResolveMain<ICadFakeElementStorage>().IsMarked(element))
        {
            return GetCurvesFromFakeCadElement(element);
        }

        // Any other element yields no curves, so highlighting it creates no topo points.
        return new List<Curve>();
    }

    private IList<Curve> GetCurvesFromFakeCadElement(Element element)
    {
        // Only curves and polylines are kept from the geometry; any other geometry object is
        // dropped.
        return
            element.get_Geometry(new Options())
                .Where(x => x is Curve or PolyLine)
                .SelectMany(ConvertPolylinesToCurves)
                .ToList();
    }

    private IList<Curve> ConvertPolylinesToCurves(GeometryObject geometryObject)
    {
        if (geometryObject is Curve curve)
        {
            return new List<Curve>() { curve };
        }

        if (geometryObject is PolyLine polyLine)
        {
            return CreateLinesFromPolyLine(polyLine);
        }

        return new List<Curve>();
    }

    private IList<Curve> CreateLinesFromPolyLine(PolyLine polyLine)
    {
        List<Curve> result = new List<Curve>();
        IList<XYZ> coords = polyLine.GetCoordinates();
        XYZ lastCoord;

        // Each pair of neighbouring vertices gives one segment, so 4 coordinates give at most 3
        // lines; fewer than 2 coordinates give none.
        for (int i = 0; i < coords.Count - 1; i += 1)
        {
            XYZ coord = coords[i];
            lastCoord = coords[i + 1];

            // Vertices closer than the tolerance are skipped, so Line.CreateBound is never asked
            // for a near-zero-length line.
            if (coord.DistanceTo(lastCoord) >= XYZComparer.TOLERANCE)
            {
                result.Add(Line.CreateBound(coord, lastCoord));
            }
        }

        return result;
    }

    private IList<ITopoPoint> CreateTopoPoints()
    {
        ICurveTessellator curveTessellator = IoCContainer.CurveTessellator;

        AddLinesTesselationSettings addLinesTesselationSettings
            = IoCContainer.ViewModelManager.GetAddLinesTesselationSettings();

        List<ITopoPoint> candidatePoints = _curves.SelectMany(s
            => curveTessellator.Tessellate(s, addLinesTesselationSettings)).ToList();

        // Maps each coordinate back to its topo point, so the distinct coordinates returned below
        // can be turned back into points.
        Dictionary<XYZ, ITopoPoint> dict = candidatePoints
            .ToDictionary(s => s.XYZPoint, s => s);

        IRTreeXYZComparer rTreeXYZComparer
            = IoCContainer.ResolveMain<IRTreeXYZComparer>();

        List<ITopoPoint> filteredCandidatePoints =  rTreeXYZComparer
            .InitialiseAndDistinct(dict.Select(s => s.Key).ToList(), 
                XYZComparer.TOLERANCE, 
                false)
            .Select(s => dict[s])
            .ToList();

        // Tessellation has already created every candidate, so near-duplicates must be deleted
        // here. For example, two curves sharing an endpoint each give a point there; one is kept
        // and the other deleted.
        List<ITopoPoint> pointsToDelete = candidatePoints.Except(filteredCandidatePoints).ToList();

        if (pointsToDelete.Any())
        {
            DeleteTopoParticularPoints(pointsToDelete);
        }

        return filteredCandidatePoints;
    }

    private void DeleteTopoParticularPoints(List<ITopoPoint> topoPointsToDelete)
    {
        _topoPointsDeleter.Delete(
            IoCContainer.CurrentState.Document, 
            topoPointsToDelete);
    }

    private Dictionary<ElementId, OverrideGraphicSettings> CreateDictionary()
    {
        return IoCContainer
            .CurrentState.ActiveViews
            .Where(x => x.AreGraphicsOverridesAllowed())
            .ToDictionary(x => x.Id, y => y.GetElementOverrides(Reference.ElementId));
    }

    public void Highlight()
    {
        // Highlighting settings are applied on every call, including repeat calls from
        // RemovePreHighlight.
        IoCContainer.InterfaceManager
            .SetHighlightingSettings(Reference.ElementId);

        // Points from an earlier highlight are deleted, then freshly tessellated points are
        // created and highlighted.
        if (IsHighlighted)
        {
            DeleteTopoPoints();
        }

        _topoPoints = CreateTopoPoints();
        HighlightTopoPoints();

        IsHighlighted = true;
    }

    private void HighlightTopoPoints()
    {
        foreach (ITopoPoint topoPoint in _topoPoints)
        {
            topoPoint.Highlight();
        }
    }

    public TopoHighlightedElementType Type 
        => TopoHighlightedElementType.Overriden;
    
    public void Unhighlight()
    {
        // Only views saved at construction get their overrides back; see the check below.
        ReturnInitialOverrides();

        IsHighlighted = false;

        DeleteTopoPoints();
    }
    
    /// <summary>
    /// Elevation is always reported as 0 for this element type.
    /// </summary>
    public double? GetElevation()
        => 0;

    public ElementId GetMainElemId()
        => Reference.ElementId;

    private void DeleteTopoPoints()
    {
        _topoPointsDeleter.Delete(
            IoCContainer.CurrentState.Document, _topoPoints);
    }

    private void ReturnInitialOverrides()
    {
        foreach (View view in IoCContainer.CurrentState.ActiveViews)
        {
            // Views that became active after construction, or that did not allow overrides, have
            // no saved entry and are left unchanged.
            if (!_initialSettingsDictionary.ContainsKey(view.Id))
            {
                continue;
            }

            OverrideGraphicSettings settings = _initialSettingsDictionary[view.Id];

            view.SetElementOverrides(Reference.ElementId, settings);
        }
    }

    /// <summary>
    /// Leaving pre-highlight restores the earlier state: a highlighted element is highlighted
    /// again, which rebuilds its points, and any other element is fully unhighlighted.
    /// </summary>
    public void RemovePreHighlight()
    {
        if (IsHighlighted)
        {
            Highlight();
            return;
        }
        
        Unhighlight();
    }

    public bool IsHighlighted { get; private set; }

    public Reference Reference { get; }

    public void PreHighlight()
    {
        IoCContainer.InterfaceManager.SetPreHighlightOverrides(Reference.ElementId);
    }

    /// <summary>
    /// Points are rebuilt but not highlighted, and IsHighlighted is left as it was.
    /// </summary>
    public void RecalculatePoints()
    {
        DeleteTopoPoints();
        _topoPoints = CreateTopoPoints();
    }

    /// <summary>
    /// Returns the current list itself; Highlight and RecalculatePoints replace it, so callers
    /// holding the old list see deleted points.
    /// </summary>
    public IList<ITopoPoint> GetTopoPoints()
    {
        return _topoPoints;            
    }
}
