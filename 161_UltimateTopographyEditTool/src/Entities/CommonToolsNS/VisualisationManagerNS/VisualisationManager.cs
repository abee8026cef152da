/*
 * Keeps one visualisation data set per Revit view and forwards each change of triangulation,
 * isogyps data, edge display, buffer state or colour to all of them. A set is created lazily when
 * a view first asks for buffers, and it is seeded with the last isogyps data passed in. Most
 * public calls first drop sets that no longer report valid, so the loops and lookups after them
 * only touch live views. Init must run before GetBuffers or SetColorForTriangulation, because it
 * sets the document and the initial isogyps list.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using MeshProcessing.CGAL;
using MeshProcessing.Entities.DirectContextVisualisatorNS;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TriangulationColorDefinerNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.VisualisationManagerNS
{
    internal class VisualisationManager : IVisualisationManager
    {
        private readonly ICurrentState _currentState;
        private readonly ITriangulationColorDefiner _triangulationColorDefiner;

        /// <summary>
        /// Held so that a view whose set is created later starts from the latest isogyps data, not
        /// only the sets that existed when the data was set.
        /// </summary>
        private IList<IsogypsData> _isogypsDatas;
        private Document _doc;
        private Dictionary<ElementId, ViewVisualisationDataSet> _viewIdToVisualisationDataSetDict = new Dictionary<ElementId, ViewVisualisationDataSet>();
        public VisualisationManager(ICurrentState currentState, ITriangulationColorDefiner triangulationColorDefiner)
        {
            _currentState = currentState;
            _triangulationColorDefiner = triangulationColorDefiner;
        }

        public void Init(UIApplication uiapp)
        {
            _doc = uiapp.ActiveUIDocument.Document;
            _isogypsDatas = new List<IsogypsData>();
        }

        public void ClearEverything()
        {
            CheckForValid();
            foreach (var item in _viewIdToVisualisationDataSetDict)
                item.Value.Clear();
            // With the dictionary empty, the next GetBuffers call for any view builds a new set.
            _viewIdToVisualisationDataSetDict.Clear();
        }

        public void SetVisualisationData(ConstrainedDelaunayTriangulation triangulation)
        {
            CheckForValid();
            foreach (var item in _viewIdToVisualisationDataSetDict)
                item.Value.SetVisualisationData(triangulation);
        }

        private void CheckForValid()
        {
            // Builds a new dictionary holding only the entries whose data set reports IsValid,
            // rather than removing entries in place.
            _viewIdToVisualisationDataSetDict = _viewIdToVisualisationDataSetDict
                .Where(x => x.Value.IsValid())
                .ToDictionary(s => s.Key, s => s.Value);
        }

        public IList<MultiCachedBuffer> GetBuffers(View view)
        {
            CheckForValid();
            // A view that had no set, or whose set was just dropped as invalid, gets a fresh one
            // here.
            if (!_viewIdToVisualisationDataSetDict.ContainsKey(view.Id))
                _viewIdToVisualisationDataSetDict.Add(view.Id, new ViewVisualisationDataSet(view, _isogypsDatas));

            return _viewIdToVisualisationDataSetDict[view.Id].GetBuffers();
        }

        public void SetIsogypsData(ConstrainedDelaunayTriangulation triangulation, IList<IsogypsData> isogypsDatas)
        {
            CheckForValid();
            // The list reference is stored as given, so sets created afterwards receive this same
            // list.
            _isogypsDatas = isogypsDatas;
            foreach (var item in _viewIdToVisualisationDataSetDict)
                item.Value.SetIsogypsData(triangulation, isogypsDatas);
        }

        public void SetForceShowEdges(bool value)
        {
            CheckForValid();
            foreach (var item in _viewIdToVisualisationDataSetDict)
                item.Value.SetForceShowEdges(value);
        }

        public void ResetData(BufferType bufferType)
        {
            CheckForValid();
            foreach (var item in _viewIdToVisualisationDataSetDict)
                item.Value.ResetData(bufferType);
        }

        public void BlockData(BufferType bufferType, bool value)
        {
            CheckForValid();
            foreach (var item in _viewIdToVisualisationDataSetDict)
                item.Value.BlockData(bufferType, value);
        }

        public void SetColorForTriangulation(ElementId newTypeId)
        {
            // Each view may get its own colour, because the definer is asked per view id along
            // with the new type and the current state's initial element.
            foreach (var item in _viewIdToVisualisationDataSetDict)
            {
                var color = GetColorForTriangulation(_doc, item.Key, newTypeId, _currentState.InitialElementId);
                item.Value.SetTriangulationColor(color);
            }
        }

        private Color GetColorForTriangulation(Document doc, ElementId viewId, ElementId newTypeId, ElementId initialElementId)
        {
            return _triangulationColorDefiner.GetTriangulationColor(doc, viewId, newTypeId, initialElementId);
        }
    }
}
