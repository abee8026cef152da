/*
 * Adds topography points read from an imported list to the current topography as one undoable
 * step. Launch takes the document and lets ImportListStarter collect the points; when none come
 * back, it only refreshes the collected points. Otherwise coincident points are merged through an
 * R-tree comparer, points the collector refuses are dropped, each remaining point becomes a topo
 * point, and all are added at once. Preview creases are then rebuilt in their own transaction
 * before the undo manager records the state.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ImportList.Commands;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UndoRedoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;

namespace UltimateTopographyEditTool.Entities.PointsAdderNS.ImportListPointsAdderNS
{
    internal class ImportListPointsAdder : IImportListPointsAdder
    {
        private readonly ITopoManager _topoManager;
        private readonly ITopoPointsCollector _topoPointsCollector;
        private readonly IRTreeXYZComparer _rTreeXyzComparer;
        private readonly ITopoPointsFactory _topoPointsFactory;
        private readonly IUndoRedoManager _undoRedoManager;
        private readonly ICreaseManager _creaseManager;
        private Document _doc;

        public ImportListPointsAdder(ITopoManager topoManager, ITopoPointsCollector topoPointsCollector, IRTreeXYZComparer rTreeXyzComparer,
            ITopoPointsFactory topoPointsFactory, IUndoRedoManager undoRedoManager, ICreaseManager creaseManager)
        {
            _topoManager = topoManager;
            _topoPointsCollector = topoPointsCollector;
            _rTreeXyzComparer = rTreeXyzComparer;
            _topoPointsFactory = topoPointsFactory;
            _undoRedoManager = undoRedoManager;
            _creaseManager = creaseManager;
        }

        public void Launch(UIDocument uiDoc)
        {
            Init(uiDoc);
            var points = GetPoints();
            // An empty list also covers a starter that failed to initialise, and the collector is
            // still refreshed in that case.
            if (!points.Any())
            {
                _topoPointsCollector.UpdatePoints();
                return;
            }

            AddPoints(points);
        }

        private void AddPoints(IList<XYZ> points)
        {
            // The first ToList runs the CanBeAdded check on every point before the factory builds
            // any topo point.
            var topoPoints = _rTreeXyzComparer.InitialiseAndDistinct(points)
                .Where(x => _topoPointsCollector.CanBeAdded(x))
                .ToList()
                .Select(GetTopoPoint)
                .ToList();

            _topoManager.AddTopoPointsToTopo(topoPoints);
            UpdatePreviewCreases();
            // Called only after the points are added and the creases updated, so it follows both
            // changes.
            _undoRedoManager.AddToUndo();
        }

        private IList<XYZ> GetPoints()
        {
            var starter = new ImportListStarter(_doc);
            // A false Init yields an empty list, which Launch treats as nothing to add.
            if (!starter.Init())
            {
                return new List<XYZ>();
            }

            starter.Start();
            return starter.Points;
        }

        private void Init(UIDocument uiDoc)
        {
            _doc = uiDoc.Document;
        }

        private void UpdatePreviewCreases()
        {
            using (var transaction = new Transaction(_doc, "Update preview creases"))
            {
                transaction.Start();
                _creaseManager.UpdatePreviewCreases();
                transaction.Commit();
            }
        }

        private ITopoPoint GetTopoPoint(XYZ s) => _topoPointsFactory.GetTopoPoint(_doc, s);
    }
}
