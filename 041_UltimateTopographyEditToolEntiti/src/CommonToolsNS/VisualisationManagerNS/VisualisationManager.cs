/*
 * Keeps one visualisation data set per Revit view, keyed by view id, and passes triangulation,
 * contour, edge, buffer and colour changes on to every stored set. A set is created for a view the
 * first time GetBuffers is asked for it, seeded with the latest contour data. Most public methods
 * first drop sets that report themselves invalid. Init must run before GetBuffers or colour
 * updates, since it supplies the document and the initial contour list.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using MeshProcessing.CGAL;
using MeshProcessing.Entities.DirectContextVisualisatorNS;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TriangulationColorDefinerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.VisualisationColorDefinerNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.VisualisationManagerNS
{
    internal class VisualisationManager : IVisualisationManager
    {
        private readonly ICurrentState _currentState;
        private readonly ITriangulationColorDefiner _triangulationColorDefiner;
        /// <summary>
        /// The latest contour data, handed to each set created later so new views start with the
        /// same contours as existing ones.
        /// </summary>
        private IList<IsogypsData> _isogypsDatas;
        private Dictionary<ElementId, ViewVisualisationDataSet> _viewIdToVisualisationDataSetDict =
            new Dictionary<ElementId, ViewVisualisationDataSet>();
        private Document _doc;

        public VisualisationManager(ICurrentState currentState, ITriangulationColorDefiner triangulationColorDefiner)
        {
            _currentState = currentState;
            _triangulationColorDefiner = triangulationColorDefiner;
        }

        /// <summary>
        /// Starts with an empty contour list, so views opened before any SetIsogypsData get no
        /// contours.
        /// </summary>
        public void Init(UIApplication uiapp)
        {
            _doc = uiapp.ActiveUIDocument.Document;
            _isogypsDatas = new List<IsogypsData>();
        }

        /// <summary>
        /// Each set is cleared before the dictionary is emptied; the next GetBuffers call for a
        /// view then builds a fresh set.
        /// </summary>
        public void ClearEverything()
        {
            CheckForValid();
            foreach (var x in _viewIdToVisualisationDataSetDict)
                x.Value.Clear();

            _viewIdToVisualisationDataSetDict.Clear();
        }

        public void SetVisualisationData(ConstrainedDelaunayTriangulation triangulation)
        {
            CheckForValid();
            foreach (var x in _viewIdToVisualisationDataSetDict)
                x.Value.SetVisualisationData(triangulation);
        }

        /// <summary>
        /// The field is replaced by a filtered copy, so this method and the loops after it never
        /// remove entries from the dictionary they are iterating.
        /// </summary>
        private void CheckForValid()
        {
            _viewIdToVisualisationDataSetDict = _viewIdToVisualisationDataSetDict
                .Where(x => x.Value.IsValid())
                .ToDictionary(s => s.Key, s => s.Value);
        }
        

        public IList<MultiCachedBuffer> GetBuffers(View view)
        {
            CheckForValid();
            if (!_viewIdToVisualisationDataSetDict.ContainsKey(view.Id))
            {
                _viewIdToVisualisationDataSetDict.Add(
                    view.Id,
                    new ViewVisualisationDataSet(view, _isogypsDatas));
            }

            // Repeat calls for the same view reuse its stored set, as long as that set stays
            // valid.
            return _viewIdToVisualisationDataSetDict[view.Id].GetBuffers();
        }

        public  void SetIsogypsData(
            ConstrainedDelaunayTriangulation triangulation, IList<IsogypsData> isogypsDatas)
        {
            CheckForValid();
            // Stored as well as forwarded, so sets created afterwards are seeded with these
            // contours.
            _isogypsDatas = isogypsDatas;
            foreach (var x in _viewIdToVisualisationDataSetDict)
                x.Value.SetIsogypsData(triangulation, isogypsDatas);
        }

        public void SetForceShowEdges(bool value)
        {
            CheckForValid();
            foreach (var x in _viewIdToVisualisationDataSetDict)
                x.Value.SetForceShowEdges(value);
        }

        public void ResetData(BufferType bufferType)
        {
            CheckForValid();
            foreach (var x in _viewIdToVisualisationDataSetDict)
                x.Value.ResetData(bufferType);
        }

        public void BlockData(BufferType bufferType, bool value)
        {
            CheckForValid();
            foreach (var x in _viewIdToVisualisationDataSetDict)
                x.Value.BlockData(bufferType, value);
        }

        public void SetColorForTriangulation(ElementId newTypeId)
        {
            foreach (var x in _viewIdToVisualisationDataSetDict)
            {
                // The colour is worked out per view, so one type change can give each view its own
                // colour.
                var color = GetColorForTriangulation(_doc, x.Key, newTypeId, _currentState.InitialElementId);
                x.Value.SetTriangulationColor(color);
            }
        }

        private Color GetColorForTriangulation(Document doc, ElementId viewId, ElementId newTypeId, ElementId initialElementId)
        {
            return _triangulationColorDefiner.GetTriangulationColor(doc, viewId, newTypeId, initialElementId);
        }
    }
}
