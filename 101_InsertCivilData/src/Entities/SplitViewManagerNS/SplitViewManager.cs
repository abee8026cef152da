/*
 * Prepares a floor plan view for working on topography borders. Create stores the document and
 * makes a plan view on the first existing level, or on a new level at elevation 0. It then sets an
 * unlimited view range above the highest topography and turns on all categories; it opens no
 * transaction, so the caller must have one open. SetUIDocumnet must be called before
 * SetActiveNewView or IsolateTopoAndBorders, which use the stored UI document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using InsertCivilData.Entities.InterfaceManagerNS;
using InsertCivilData.Entities.MultilangManagerNS;
using InsertCivilData.Entities.TopoBordersSorterNS;
using InsertCivilData.Common;
using InsertCivilData.IoC;
using Line = Autodesk.Revit.DB.Line;

namespace InsertCivilData.Entities.SplitViewManagerNS
{
    internal class SplitViewManager : ISplitViewManager
    {
        private readonly IInterfaceManager _interfaceManager;
        private Document _doc;
        private ViewPlan _view;
        private UIDocument _uiDoc;
        private double _levelElevation;

        public SplitViewManager(IInterfaceManager interfaceManager)
        {
            _interfaceManager = interfaceManager;
        }

        public void Create(Document doc, IList<(TopographySurface Topo, IList<TopoBorder> Borders)> topoSets)
        {
            InitVariables(doc);
            _view = CreateView();
            // установка видимости только для этого вида
            SetViewRange(topoSets);
        }

        public void SetActiveNewView()
        {
            _uiDoc.ActiveView = _view;
            _uiDoc.RefreshActiveView();
        }

        /// <summary>
        /// Clears any temporary hide or isolate already active before isolating the given ids, then
        /// zooms to fit only if the view is open in a window.
        /// </summary>
        public void IsolateTopoAndBorders(List<ElementId> idsToIsolate)
        {
            using (var t = new Transaction(_doc))
            {
                t.Start(Data.TransactionNamePrefix +
                        IoCContainer.ResolveMain<IMultiLangManager>()
                            .GetValue(MultiLangKey.TransactionIsolateTopoAndBorders));
                ResetTemporaryIsolate();
                IsolateTopoAndBordersProcess(idsToIsolate);
                t.Commit();
            }

            var uiView =
                _uiDoc.GetOpenUIViews().FirstOrDefault(x => x.ViewId.Equals(_view.Id));
            uiView?.ZoomToFit();
            _uiDoc.RefreshActiveView();
        }

        /// <summary>
        /// Each border is flattened to the level elevation, and ones that collapse below
        /// Data.ShortCurveTolerance are dropped. A detail curve is made for each of the rest in one
        /// transaction, and their ids come back in input order.
        /// </summary>
        public IList<ElementId> CreateDetailLines(IList<Line> borderLines)
        {
            using (var t = new Transaction(_doc))
            {
                t.Start(Data.TransactionNamePrefix +
                        IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.TransactionCreateTopoBorderLines));

                var lines = borderLines.Select(FlatBorder).Where(s => s != null).Select(s =>
                    _view.Document.Create.NewDetailCurve(_view, s)).Select(s => s.Id).ToList();

                t.Commit();

                return lines;
            }
        }

        public void SetUIDocumnet(UIDocument uiDoc)
        {
            _uiDoc = uiDoc;
        }

        public ElementId GetElementId()
        {
            return _view.Id;
        }

        private void IsolateTopoAndBordersProcess(List<ElementId> idsToIsolate)
        {
            _view.IsolateElementsTemporary(idsToIsolate);
        }

        private void ResetTemporaryIsolate()
        {
            if (!_view.IsTemporaryHideIsolateActive())
                return;
            _view.DisableTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate);
        }

        private void SetViewRange(IList<(TopographySurface Topo, IList<TopoBorder> Borders)> sets)
        {
            // Example: a highest topography bounding-box top at Z 52.3 gives a view range height
            // of 53.3.
            var elevation = GetMaxElevation(sets) + 1;

            _interfaceManager.SetUnlimitedViewRangeOnHeight(_view, elevation);
            _interfaceManager.TurnOnAllCategories(_view);
        }

        private double GetMaxElevation(IList<(TopographySurface Topo, IList<TopoBorder> Borders)> sets)
        {
            // Uses each topography's model bounding box; an empty list makes Max throw.
            return sets.Select(s => s.Topo).Select(s => s.get_BoundingBox(null)).Max(s => s.Max.Z);
        }

        private void InitVariables(Document doc)
        {
            _doc = doc;
        }

        private ViewPlan CreateView()
        {
            // Takes the first floor plan view family type, or the invalid id when the document has
            // none.
            var viewId = new FilteredElementCollector(_doc).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>()
                .FirstOrDefault(x => x.ViewFamily == ViewFamily.FloorPlan)?.Id ?? ElementId.InvalidElementId;

            var level = GetOrCreateLevel(_doc);

            // Recorded for FlatBorder, which projects detail lines onto this level.
            _levelElevation = level.ProjectElevation;

            return ViewPlan.Create(_doc, viewId, level?.Id ?? ElementId.InvalidElementId);
        }

        private Level GetOrCreateLevel(Document newProjectDocument)
        {
            if (new FilteredElementCollector(newProjectDocument).OfClass(typeof(Level)).FirstOrDefault() is Level
                level)
                return level;

            return Level.Create(newProjectDocument, 0);
        }

        private Line FlatBorder(Line line)
        {
            // Example: with level elevation 0, the line (0,0,5)-(3,4,7) becomes (0,0,0)-(3,4,0),
            // length 5. A vertical line collapses to one point and returns null.
            var points = Enumerable.Range(0, 2).Select(line.GetEndPoint).Select(s => new XYZ(s.X, s.Y, _levelElevation))
                .ToList();

            if (points[0].DistanceTo(points[1]) < Data.ShortCurveTolerance)
                return null;
            return Line.CreateBound(points[0], points[1]);
        }
    }
}
