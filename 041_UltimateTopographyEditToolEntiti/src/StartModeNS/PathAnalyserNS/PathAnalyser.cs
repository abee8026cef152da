/*
 * Lets the user pick two points on a topography element's border and returns a path between them
 * along that border. Start checks the element and stores the application and document. It then
 * opens the element's points tree for the whole run and turns each border curve loop into a list
 * of topo points, so curves and points share the same index. Next it asks for a first border
 * point, finds the loop containing it, obtains a second point and passes both, with that loop, its
 * curves and the current preliminary path, to the minimal distance analyser. A failed or cancelled
 * step yields an empty list.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using static UltimateTopographyEditTool.Common.TopoConstants;
using TopoElement = UltimateTopographyEditTool.Common.DTO.TopoElementNS.ITopoElement;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointsSelectionManagerNS;
using UltimateTopographyEditTool.Common.Util;
using Autodesk.Revit.DB.IFC;
using UltimateTopographyEditTool.Entities.StartModeNS.PathAnalyserNS.TabHookNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PathAnalyserNS.PreliminaryPathBuilderNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PathAnalyserNS.MinimalDistanceAnalyserNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsTreeNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ZCorrectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.VisualisationManagerNS;
using UltimateTopographyEditTool.Services.TopoPreparatorNS;

namespace UltimateTopographyEditTool.Entities.StartModeNS.PathAnalyserNS
{
    internal partial class PathAnalyser : IPathAnalyser
    {
        private readonly ITopoPointsCollector _topoPointsCollector;
        private readonly IFiltersFactory _filtersFactory;
        private readonly IMinimalDistanceAnalyser _minimalDistanceAnalyser;
        private readonly ICurrentState _currentState;
        private readonly IPreliminaryPathBuilder _preliminaryPathBuilder;
        private readonly ITabHook _tabHook;
        private readonly IMultiLangManager _multiLangManager;
        private readonly ITemporaryPointsSelectionManager _temporaryPointsSelectionManager;
        private readonly ITopoManager _topoManager;

        /// <summary>
        /// Set by InitVariables at the start of each Start call and read by the selection and
        /// geometry helpers below, so those helpers only work after InitVariables has run.
        /// </summary>
        private TopoElement _topoElem;
        private UIApplication _uiApp;
        private Document _doc;
        private UIDocument _uiDoc;

        public PathAnalyser(ITopoPointsCollector topoPointsCollector,
            IFiltersFactory filtersFactory,
            IMinimalDistanceAnalyser minimalDistanceAnalyser,
            ICurrentState currentState,
            IPreliminaryPathBuilder preliminaryPathBuilder,
            ITabHook tabHook, 
            IMultiLangManager multiLangManager,
            ITemporaryPointsSelectionManager temporaryPointsSelectionManager,
            ITopoManager topoManager)
        {
            _topoPointsCollector = topoPointsCollector;
            _filtersFactory = filtersFactory;
            _minimalDistanceAnalyser = minimalDistanceAnalyser;
            _currentState = currentState;
            _preliminaryPathBuilder = preliminaryPathBuilder;
            _tabHook = tabHook;
            _multiLangManager = multiLangManager;
            _temporaryPointsSelectionManager = temporaryPointsSelectionManager;
            _topoManager = topoManager;
        }

        public IList<XYZ> Start(UIApplication uiApplication, TopoElement topoElement)
        {
            // An invalid element returns an empty list before any fields are set or any selection
            // prompt is shown.
            if (!topoElement.IsElemValid())
            {
                return new List<XYZ>();
            }

            InitVariables(uiApplication, topoElement);
            
            // Disposing at the end of the using block also covers every early return inside it.
            using (topoElement.InitPointsTree())
            {
                var borderCurves = GetBorderCurves();
                // Each point list is built from the curve loop at the same position, which the
                // index lookup of the matching curves relies on.
                var setsOfPoints = GetSetsOfPoints(borderCurves);
                var firstPoint = GetFirstTopoPoint();
                
                if (firstPoint is null)
                {
                    return new List<XYZ>();
                }

                // The highlight stays on while the second point is chosen, and each failure path
                // below removes it before returning.
                HighlightPoint(firstPoint);
                
                var setOfPoints = GetSetOfPoints(setsOfPoints, firstPoint);

                if (setOfPoints is null)
                {
                    UnhighlightPoint(firstPoint);
                    return new List<XYZ>();
                }

                // FirstOrDefault returns the very list instance stored in setsOfPoints, so IndexOf
                // finds its position. For example, a first point on the second loop gives index 1
                // and selects borderCurves[1].
                var setOfCurves = borderCurves[setsOfPoints.IndexOf(setOfPoints)];

                var secondTopoPoint = GetSecondTopoPoint(setOfPoints, firstPoint, setOfCurves);

                if (secondTopoPoint is null)
                {
                    UnhighlightPoint(firstPoint);
                    return new List<XYZ>();
                }
                
                var path = _minimalDistanceAnalyser.GetPoints(firstPoint, secondTopoPoint, setOfPoints, setOfCurves, _currentState.PreliminaryPath);

                // Only the second item of the analyser's result, the list of XYZ points, is
                // returned to the caller.
                return path.Item2;
            }
        }
        
        private void UnhighlightPoint(ITopoPoint firstTopoPoint)
        {
            firstTopoPoint.Unhighlight();
        }

        private void HighlightPoint(ITopoPoint firstTopoPoint)
        {
            firstTopoPoint.Highlight();
        }

        private IList<ITopoPoint> GetSetOfPoints(IList<IList<ITopoPoint>> setOfTopoPoints, ITopoPoint firstTopoPoint)
        {
            // A new HashSet is built for each loop on every call, and the first loop containing
            // the point wins. The result is null when no loop contains the point.
            return setOfTopoPoints.FirstOrDefault(x => new HashSet<ITopoPoint>(x).Contains(firstTopoPoint));
        }

        private ITopoPoint GetFirstTopoPoint()
        {
            try
            {
                // Temporary graphic points are prepared with hooks active and filtered to boundary
                // points, so only border points are offered for picking.
                _temporaryPointsSelectionManager.PrepareSelection(
                    _uiApp,
                    new TemporaryPointsSelectionSettings()
                    {
                        ActivateHooks = true,
                        TopoFilter = IsBorderPoint
                    }
                );

                // If the pick is cancelled or fails, it throws, and the catch turns that into a
                // null result. The finally block ends the temporary selection on every path.
                var pickedObjectRef = _uiDoc.Selection.PickObject(
                    ObjectType.PointOnElement,
                    _filtersFactory.BorderTopoPointsSelectionFilter,
                    _multiLangManager.GetValue(MultiLangKey.BorderPointSelection));
                
                var firstTopoPoint = GetTopoPointFromReference(pickedObjectRef);

                return firstTopoPoint;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                _temporaryPointsSelectionManager.Finish();
            }
        }

        /// <summary>
        /// Passed as the TopoFilter above, so the topo manager decides which temporary points count
        /// as border points.
        /// </summary>
        private bool IsBorderPoint(TemporaryGraphicTopoPoint temporarypoint)
        {
            return _topoManager.IsBoundaryPoint(temporarypoint.XYZPoint);
        }

        private ITopoPoint GetTopoPointFromReference(Reference reference)
        {
            // The picked element is read for its geometry, and its point is then matched back to a
            // topo point. A null point means no match.
            var element = _doc.GetElement(reference);
            
            var point = GetPointFromElement(element);
            
            if (point is null)
            {
                return null;
            }

            var topoPoint = _topoPointsCollector.GetTopoPointByPoint(point);

            return topoPoint;
        }

        private XYZ GetPointFromElement(Autodesk.Revit.DB.Element element)
        {
            var geometry = element.get_Geometry(new Options());
            
            // Only the first Point object in the element's geometry is used. Geometry without one
            // yields null.
            var point = geometry.FirstOrDefault(x => x is Autodesk.Revit.DB.Point) as Autodesk.Revit.DB.Point;
            
            if (point is null)
            {
                return null;
            }
            
            return point.Coord;
        }

        private IList<IList<ITopoPoint>> GetSetsOfPoints(IList<IList<Curve>> setOfCurves)
        {
            return setOfCurves.Select(GetTopoPointsFromSet).ToList();
        }

        private IList<ITopoPoint> GetTopoPointsFromSet(IList<Curve> curves)
        {
            // End points that have no matching topo point are dropped, so the list can be shorter
            // than the number of curve end points.
            return GetPointsFromCurves(curves)
                .Select(_topoPointsCollector.GetTopoPointByPoint)
                .Where(x => x is not null)
                .ToList();
        }

        private IList<XYZ> GetPointsFromCurves(IList<Curve> curves)
        {
            // The start of the first curve plus the end of each curve gives n+1 points. For
            // example, the loop A→B, B→C, C→A yields A, B, C, A, repeating the closing point. The
            // loop must not be empty, because First throws on an empty list.
            var points = new List<XYZ>() { curves.First().GetEndPoint(0)};
            
            var additionalPoints = curves
                .Select(s => s.GetEndPoint(1))
                .ToList();
            
            points.AddRange(additionalPoints);

            return points;
        }

        private IList<IList<Curve>> GetBorderCurves()
        {
            return _topoElem.GetCurveBorders();
        }
        
        private void InitVariables(UIApplication uiApplication, TopoElement topo)
        {
            _uiApp = uiApplication;
            // The document and UI document both come from the active UI document at the time Start
            // is called.
            _doc = uiApplication.ActiveUIDocument.Document;
            _topoElem = topo;
            _uiDoc = uiApplication.ActiveUIDocument;
        }
    }
}
