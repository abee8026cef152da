/*
 * Wraps a referenced Revit element, either a curve element or a CAD element marked in the
 * fake-element storage, so it can be highlighted by turning its curves into topo points. The
 * constructor reads the curves once, saves the element's graphic overrides in each active view
 * that allows overrides, and resolves the points deleter. Highlight deletes the earlier points,
 * tessellates the curves again, deletes the points the R-tree comparer leaves out and highlights
 * the rest. Unhighlight restores the saved overrides and deletes the points. IsHighlighted decides
 * what RemovePreHighlight re-applies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.CadFakeElementStorageNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.CurveTesselatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsDeleterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.IoC;

// ReSharper disable ArrangeAccessorOwnerBody

namespace UltimateTopographyEditTool.Entities.AddLinesNS.HighlightElement
{
    internal class OverridableElement : IHighlightElement
    {
        /// <summary>
        /// Overrides saved at construction, keyed by view id, so Unhighlight can put back what the
        /// element looked like before any highlighting.
        /// </summary>
        private Dictionary<ElementId, OverrideGraphicSettings> _initialSettingsDictionary;
        private IList<ITopoPoint> _topoPoints;
        private readonly IList<Curve> _curves;
        private readonly ITopoPointsDeleter _topoPointsDeleter;

        public OverridableElement(Reference reference)
        {
            Reference = reference;
            // Curves are read only here, so RecalculatePoints and Highlight tessellate this same
            // list even if the element's geometry changes later.
            _curves = GetCurves();
            IsHighlighted = false;
            _topoPoints = new List<ITopoPoint>();
            // Must run after Reference is set, because CreateDictionary reads Reference.ElementId.
            _initialSettingsDictionary = CreateDictionary();
            _topoPointsDeleter = IoCContainer.ResolveMain<ITopoPointsDeleter>();
        }

        private IList<Curve> GetCurves()
        {
            var element = IoCContainer.CurrentState.Document.GetElement(Reference);

            //Yes due to the lack of NRE, visual studio might suggest that as == null in the next line,
            //but trust me, it never means that
            // ReSharper disable once MergeCastWithTypeCheck
            if (element is CurveElement curveElement)
            {
                return new List<Curve>{curveElement.GeometryCurve};
            }

            // An element that is neither a curve element nor a marked CAD element gets an empty
            // list, so tessellation later yields no points.
            if (IoCContainer.ResolveMain<ICadFakeElementStorage>().IsMarked(element))
            {
                return GetCurvesFromFakeCadElement(element);
            }

            return new List<Curve>();
        }

        private IList<Curve> GetCurvesFromFakeCadElement(Element element)
        {
            var geometryElements = element.get_Geometry(new Options());

            // Only top-level Curve and PolyLine objects are kept; other geometry objects
            // contribute nothing.
            return geometryElements.Where(x => x is Curve || x is PolyLine).SelectMany(ConvertPolylinesToCurves).ToList();
        }

        private IList<Curve> ConvertPolylinesToCurves(GeometryObject geometryObject)
        {
            // ReSharper disable once MergeCastWithTypeCheck
            if (geometryObject is Curve curve)
            {
                return new List<Curve> {curve};
            }

            // ReSharper disable once MergeCastWithTypeCheck
            if (geometryObject is PolyLine polyLine)
            {
                return CreateLinesFromPolyLine(polyLine);
            }

            return new List<Curve>();
        }
        private IList<Curve> CreateLinesFromPolyLine(PolyLine polyLine)
        {
            var result = new List<Curve>();
            var coordinates = polyLine.GetCoordinates();
            // 10 mm expressed in Revit's internal feet (10 / 304.8 ≈ 0.0328 ft).
            var tolerance = 10 / 304.8;
            // N coordinates give at most N - 1 lines; a pair closer than the tolerance, such as
            // two vertices 5 mm apart, is skipped and leaves a gap in the chain.
            for (int i = 0; i < coordinates.Count - 1; i++)
            {
                XYZ p1 = coordinates[i];
                XYZ p2 = coordinates[i + 1];
                if (p1.DistanceTo(p2) >= tolerance)
                {
                    result.Add(Line.CreateBound(p1, p2));
                }
            }
            return result;
        }

        private IList<ITopoPoint> CreateTopoPoints()
        {
            var curveTessellator = IoCContainer.CurveTessellator;
            var addLinesTesselationSettings = IoCContainer.ViewModelManager.GetAddLinesTesselationSettings();
            var topoPoints = _curves.SelectMany(s => curveTessellator.Tessellate(s, addLinesTesselationSettings)).ToList();

            // Maps each coordinate back to its topo point, so the XYZ list returned by the
            // comparer can be turned back into topo points.
            var dict = topoPoints.ToDictionary(s => s.XYZPoint, s => s);
            var rTree = IoCContainer.ResolveMain<IRTreeXYZComparer>();
            var distinctPoints = rTree.InitialiseAndDistinct(dict.Select(s => s.Key).ToList())
                .Select(s => dict[s]).ToList();

            // Tessellated points the comparer did not return are removed from the document,
            // leaving only the kept set.
            var pointsToDelete = topoPoints.Except(distinctPoints).ToList();
            if (pointsToDelete.Any())
                DeleteTopoParticularPoints(pointsToDelete);

            return distinctPoints;
        }

        private void DeleteTopoParticularPoints(List<ITopoPoint> topoPointsToDelete)
        {
            _topoPointsDeleter.Delete(
                IoCContainer.CurrentState.Document,
                topoPointsToDelete);
        }

        private Dictionary<ElementId, OverrideGraphicSettings> CreateDictionary()
        {
            return IoCContainer.CurrentState.ActiveViews.Where(x=>x.AreGraphicsOverridesAllowed())
                .ToDictionary(x => x.Id, y=>y.GetElementOverrides(Reference.ElementId));
        }

        public void Highlight()
        {
            // Points from an earlier highlight are deleted, then freshly tessellated points are
            // created and highlighted.
            IoCContainer.InterfaceManager.SetHighlightingSettings(Reference.ElementId);
            // Deletion is needed only when highlighted; otherwise _topoPoints is the initial empty
            // list or points that Unhighlight already deleted.
            if (IsHighlighted) DeleteTopoPoints();
            _topoPoints = CreateTopoPoints();
            HighlightTopoPoints();
            IsHighlighted = true;
        }

        private void HighlightTopoPoints()
        {
            foreach (var topoPoint in _topoPoints)
            {
                topoPoint.Highlight();
            }
        }

        #region IHighlightElement

        /// <summary>
        /// Reported as CAD even when the wrapped element is a plain curve element.
        /// </summary>
        public TopoHighlightedElementType Type => TopoHighlightedElementType.CAD;

        public void Unhighlight()
        {
            ReturnInitialOverrides();
            DeleteTopoPoints();
            IsHighlighted = false;
        }

        /// <summary>
        /// The elevation is always 0.0, whatever the element's geometry.
        /// </summary>
        public double? GetElevation() => 0.0;
        public ElementId GetMainElemId() => Reference.ElementId;

        public IList<ITopoPoint> GetTopoPoints() => _topoPoints;

        #endregion

        private void DeleteTopoPoints()
        {
            _topoPointsDeleter.Delete(
                IoCContainer.CurrentState.Document,
                _topoPoints);
        }

        public bool IsHighlighted { get; private set; }
        public Reference Reference { get; }

        private void ReturnInitialOverrides()
        {
            foreach (var activeView in IoCContainer.CurrentState.ActiveViews)
            {
                // Views that allowed no overrides at construction, or became active later, have no
                // saved entry and keep their current overrides.
                if (_initialSettingsDictionary.ContainsKey(activeView.Id))
                {
                    var initialSettings = _initialSettingsDictionary[activeView.Id];
                    activeView.SetElementOverrides(Reference.ElementId, initialSettings);
                }
            }
        }

        /// <summary>
        /// Undoes a pre-highlight by re-applying the real state: a highlighted element is fully
        /// re-highlighted with new points, and any other element has its overrides restored.
        /// </summary>
        public void RemovePreHighlight()
        {
            if (IsHighlighted)
            {
                Highlight();
            }
            else
            {
                Unhighlight();
            }
        }

        public void PreHighlight()
        {
            // Changes only the view overrides; no topo points are created or removed.
            IoCContainer.InterfaceManager.SetPreHighlightOverrides(Reference.ElementId);
        }

        public void RecalculatePoints()
        {
            // Unlike Highlight, this deletes the points unconditionally and neither highlights the
            // new points nor changes IsHighlighted.
            DeleteTopoPoints();
            _topoPoints = CreateTopoPoints();
        }

    }
}
