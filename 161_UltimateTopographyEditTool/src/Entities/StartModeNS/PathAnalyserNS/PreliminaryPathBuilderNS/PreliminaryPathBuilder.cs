using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PathAnalyserNS.MinimalDistanceAnalyserNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.StartModeNS.PathAnalyserNS.PreliminaryPathBuilderNS
{
    /// <summary>
    /// Draws the route the path analyser would take between the two picked border points (the
    /// route the current state's PreliminaryPath chooses) as one preview shape; a new Build or
    /// Reset deletes the previous one.
    /// </summary>
    internal class PreliminaryPathBuilder : IPreliminaryPathBuilder
    {
        private readonly IMinimalDistanceAnalyser _minimalDistanceAnalyser;
        private readonly ICurrentState _currentState;
        private Document _doc;
        private ElementId _previewId = ElementId.InvalidElementId;
        private (ITopoPoint first, ITopoPoint second, IList<ITopoPoint> set, IList<Curve> curves)? _last;

        public PreliminaryPathBuilder(IMinimalDistanceAnalyser minimalDistanceAnalyser, ICurrentState currentState)
        {
            _minimalDistanceAnalyser = minimalDistanceAnalyser;
            _currentState = currentState;
        }

        public void Init(Document doc)
        {
            _doc = doc;
            _previewId = ElementId.InvalidElementId;
            _last = null;
        }

        public void Build(ITopoPoint firstPoint, ITopoPoint secondPoint, IList<ITopoPoint> set, IList<Curve> curves)
        {
            Reset();
            _last = (firstPoint, secondPoint, set, curves);
            var path = _currentState.PreliminaryPath == PreliminaryPath.Longest ? PreliminaryPath.Longest : PreliminaryPath.Shortest;
            var pathCurves = _minimalDistanceAnalyser.GetPoints(firstPoint, secondPoint, set, curves, path).curves;
            if (_doc is null || !pathCurves.Any())
                return;
            foreach (var curve in pathCurves)
                IoCContainer.InterfaceManager.SetLineStyle(curve, InnerLineStyle.CurvesPreviewLine);
            _previewId = IoCContainer.DirectShapeCreator.Create(pathCurves.Cast<GeometryObject>().ToList());
        }

        public void Reset()
        {
            if (_doc != null && _previewId != ElementId.InvalidElementId && _doc.GetElement(_previewId)?.IsValidObject == true)
                _doc.Delete(new List<ElementId> { _previewId });
            _previewId = ElementId.InvalidElementId;
        }

        public void RebuildLast()
        {
            if (_last is { } last)
                Build(last.first, last.second, last.set, last.curves);
        }
    }
}
