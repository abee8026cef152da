/*
 * Turns a picked point into a highlighted trajectory and the topography points along it. Init must
 * run first, because it stores the document and creates the list of highlight shape ids.
 * ProceedPoint asks the splitter for point pairs at the picked point's elevation. It turns the
 * pairs into lines and lets the distance analyser choose the nearest group of lines. It then draws
 * that group as a direct shape and returns the topo points collected on those lines. Each drawn
 * shape id is recorded so that UnhighlightPreviousTraectory can delete them later.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DirectShapeCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ProjectToleranceNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.StartModeNS.GetConnectedPointsNS.DistanceAnalyserNS;
using UltimateTopographyEditTool.Entities.StartModeNS.GetConnectedPointsNS.TopographySplitterNS;

namespace UltimateTopographyEditTool.Entities.StartModeNS.GetConnectedPointsNS.GetConnectedPointsPointsManagerNS
{
    internal class GetConnectedPointsPointsManager : IGetConnectedPointsPointsManager
    {
        #region Fields

        private readonly ITopographySplitter _topographySplitter;
        private readonly IDistanceAnalyser _distanceAnalyser;
        private readonly ITopoPointsCollector _topoPointsCollector;
        private readonly IInterfaceManager _interfaceManager;
        private readonly IDirectShapeCreator _directShapeCreator;
        private readonly IProjectTolerance _projectTolerance;

        /// <summary>
        /// Ids of the direct shapes drawn since the last unhighlight. Init replaces this list, and
        /// so does each unhighlight.
        /// </summary>
        private IList<ElementId> _traectoryDirShapeIds;

        private Document _doc;
        private UIDocument _uiDoc;

        #endregion

        #region Ctor

        public GetConnectedPointsPointsManager(
            ITopographySplitter topographySplitter,
            IDistanceAnalyser distanceAnalyser,
            ITopoPointsCollector topoPointsCollector,
            IInterfaceManager interfaceManager,
            IDirectShapeCreator directShapeCreator,
            IProjectTolerance projectTolerance)
        {
            _topographySplitter = topographySplitter;
            _distanceAnalyser = distanceAnalyser;
            _topoPointsCollector = topoPointsCollector;
            _interfaceManager = interfaceManager;
            _directShapeCreator = directShapeCreator;
            _projectTolerance = projectTolerance;
        }

        #endregion

        #region Interface implementation

        public IList<ITopoPoint> ProceedPoint(XYZ point)
        {
            var lines = GetLines(point);
            HighlightTraectory(lines);
            return GetPointsNearToLine(lines);
        }

        public void Init(UIDocument uiDoc)
        {
            _uiDoc = uiDoc;
            _doc = uiDoc.Document;
            _traectoryDirShapeIds = new List<ElementId>();
        }

        private void HighlightTraectory(IList<Line> lines)
        {
            // Moves the curves up by the surface's maximum elevation minus 1, which is added to
            // their current Z. For example, with a maximum elevation of 50, a line at Z 0 ends up
            // at Z 49.
            var transform = Transform.CreateTranslation(XYZ.BasisZ * (_uiDoc.ActiveView.Document.GetSourceTopo().GetMaxElevation() - 1));
            // The transformed copies are drawn, and the original lines are what ProceedPoint
            // passes on to the point collector.
            var unhighlightedetectoryCurve = lines.Select(s => ((Curve)s).CreateTransformed(transform)).ToList();
            _interfaceManager.SetLineStyle(unhighlightedetectoryCurve, InnerLineStyle.Road);
            var elementId = _directShapeCreator.Create(unhighlightedetectoryCurve.Cast<GeometryObject>().ToList());
            _traectoryDirShapeIds.Add(elementId);
        }

        public void UnhighlightPreviousTraectory()
        {
            var validTraectoryDirShapeIds = _traectoryDirShapeIds.Where(IsValid).ToList();
            // The list is cleared before the empty check, so stale or invalid ids are dropped even
            // when nothing is deleted.
            _traectoryDirShapeIds = new List<ElementId>();
            if (!validTraectoryDirShapeIds.Any())
            {
                return;
            }

            // Document.Delete changes the model, so the caller must have an open Revit
            // transaction.
            _doc.Delete(validTraectoryDirShapeIds);
            _doc.Regenerate();
        }

        #endregion

        #region Support methods

        private IList<ITopoPoint> GetPointsNearToLine(IList<Line> lines)
        {
            return _topoPointsCollector.GetPointsOnLineSet(lines);
        }

        private IList<Line> GetLines(XYZ point)
        {
            var splittedByZ = _topographySplitter.Split(point.Z);
            // Each group of point pairs becomes one set of lines. A group whose pairs are all too
            // short becomes an empty set.
            var connected = splittedByZ.Select(ConnectPoints).ToList();
            var found = _distanceAnalyser.GetNearestSet(connected, point);
            return found;
        }

        private List<Line> ConnectPoints(List<(XYZ pointStart, XYZ pointEnd)> arg)
        {
            var res = arg.Select(GetLine).Where(x => x != null).ToList();
            return res;
        }

        private Line GetLine((XYZ pointStart, XYZ pointEnd) arg)
        {
            // Line.CreateBound rejects segments below Revit's short-curve tolerance, so such pairs
            // return null and are filtered out by ConnectPoints.
            if (arg.pointStart.DistanceTo(arg.pointEnd) >= _projectTolerance.MinLineLength)
            {
                return Line.CreateBound(arg.pointStart, arg.pointEnd);
            }

            return null;
        }

        /// <summary>
        /// An id counts as valid only if it is non-null, is not InvalidElementId, and resolves to
        /// an element that is still a valid object. This excludes shapes that were already deleted
        /// or undone.
        /// </summary>
        private bool IsValid(ElementId elemId)
        {
            if (elemId == null)
            {
                return false;
            }

            if (!elemId.Equals(ElementId.InvalidElementId))
            {
                var el = _doc.GetElement(elemId);
                if (el == null)
                {
                    return false;
                }

                return el.IsValidObject;
            }

            return false;
        }

        #endregion
    }
}
