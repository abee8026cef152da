/*
 * Handles one picked point. The topography is split at the point's elevation into groups of point
 * pairs, and each group is turned into bound lines. The group that passes through the point is
 * chosen, drawn as a raised direct shape with a dash-dot line style, and used to collect
 * topography points along its lines. Init must run before the other calls, because it sets the
 * document and the list of drawn shape ids that they read. UnhighlightPreviousTraectory removes
 * every shape drawn since the last reset.
 */
using System;
using System.Collections.Generic;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DirectShapeCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ProjectToleranceNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.StartModeNS.GetConnectedPointsNS.DistanceAnalyserNS;
using UltimateTopographyEditTool.Entities.StartModeNS.GetConnectedPointsNS.TopographySplitterNS;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Linq;
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.StartModeNS.GetConnectedPointsNS.GetConnectedPointsPointsManagerNS
{
    class GetConnectedPointsPointsManager : IGetConnectedPointsPointsManager
    {
        private readonly ITopographySplitter _topographySplitter;
        private readonly IDistanceAnalyser _distanceAnalyser;
        private readonly ITopoPointsCollector _topoPointsCollector;
        private readonly IInterfaceManager _interfaceManager;
        private readonly IDirectShapeCreator _directShapeCreator;
        private readonly IProjectTolerance _projectTolerance;
        /// <summary>
        /// Ids of the shapes created by HighlightTraectory. Init resets the list, and
        /// UnhighlightPreviousTraectory clears it after each call.
        /// </summary>
        private IList<ElementId> _traectoryDirShapeIds;
        private Document _doc;
        private UIDocument _uiDoc;

        public GetConnectedPointsPointsManager(ITopographySplitter topographySplitter,
            IDistanceAnalyser distanceAnalyser, ITopoPointsCollector topoPointsCollector,
            IInterfaceManager interfaceManager, IDirectShapeCreator directShapeCreator,
            IProjectTolerance projectTolerance)
        {
            _topographySplitter = topographySplitter;
            _distanceAnalyser = distanceAnalyser;
            _topoPointsCollector = topoPointsCollector;
            _interfaceManager = interfaceManager;
            _directShapeCreator = directShapeCreator;
            _projectTolerance = projectTolerance;
        }

        /// <summary>
        /// If no group passes through the point, the line list is empty but is still passed to the
        /// shape creator and the point collector.
        /// </summary>
        public IList<ITopoPoint> ProceedPoint(XYZ point)
        {
            var lines = GetLines(point);
            HighlightTraectory(lines);
            return GetPointsNearToLine(lines);
        }

        public void Init(UIDocument uiDoc)
        {
            _uiDoc = uiDoc;
            _traectoryDirShapeIds = new List<ElementId>();
            _doc = uiDoc.Document;
        }

        private void HighlightTraectory(IList<Line> lines)
        {
            // Copies of the lines are moved up 0.5 internal units along Z. Only the copies are
            // drawn; the original lines stay unchanged and are used to collect points.
            var transform = Transform.CreateTranslation(XYZ.BasisZ * 0.5);
            var traectoryCurves = lines.Select(s => s.CreateTransformed(transform)).ToList();
            
            var traectoryElemId = _directShapeCreator.Create(traectoryCurves.Cast<GeometryObject>().ToList());
            _interfaceManager.SetLineStyle(traectoryCurves, InnerLineStyle.TransparentRedDashDot);
            _traectoryDirShapeIds.Add(traectoryElemId);
        }

        public void UnhighlightPreviousTraectory()
        {
            // Ids that are null, invalid, missing from the document or pointing to an invalid
            // object are dropped before deleting. The stored list is emptied even when nothing is
            // left to delete.
            var traectoryDirShapeIds = _traectoryDirShapeIds.Where(IsValid).ToList();
            _traectoryDirShapeIds = new List<ElementId>();
            if (!traectoryDirShapeIds.Any())
            {
                return;
            }
            
            // Deleting modifies the document, so Revit requires the caller to have a transaction
            // open. Regenerate then refreshes the model after the shapes are removed.
            _doc.Delete(traectoryDirShapeIds);
            _doc.Regenerate();
        }

        private IList<ITopoPoint> GetPointsNearToLine(IList<Line> lines)
        {
            return _topoPointsCollector.GetPointsOnLineSet(lines);
        }

        private IList<Line> GetLines(XYZ point)
        {
            // Only the point's Z is passed to the splitter. Each returned group is a list of point
            // pairs.
            var splitByMaterials = _topographySplitter.Split(point.Z);
            var materialLines = splitByMaterials.Select(ConnectPoints).ToList();
            return _distanceAnalyser.GetNearestSet(materialLines, point);
        }

        private List<Line> ConnectPoints(List<(XYZ, XYZ)> arg)
        {
            // Pairs that GetLine rejects are dropped, so a group can end up empty and is still
            // passed on.
            var lines = arg.Select(GetLine).Where(x => x != null);
            return lines.ToList();
        }

        private Line GetLine((XYZ, XYZ) arg)
        {
            // Pairs shorter than the project's MinLineLength return null instead of reaching
            // Line.CreateBound, which Revit rejects for curves that are too short.
            return arg.Item1.DistanceTo(arg.Item2) < _projectTolerance.MinLineLength ? null : Line.CreateBound(arg.Item1, arg.Item2);
        }

        /// <summary>
        /// An id counts as valid only if it is non-null, is not InvalidElementId, resolves to an
        /// element in the current document, and that element is still a valid object.
        /// </summary>
        private bool IsValid(ElementId elemId)
        {
            if (elemId == null)
            {
                return false;
            }

            if (elemId.Equals(ElementId.InvalidElementId))
            {
                return false;
            }

            var elem = _doc.GetElement(elemId);
            if (elem == null)
            {
                return false;
            }

            return elem.IsValidObject;
        }
    }
}
