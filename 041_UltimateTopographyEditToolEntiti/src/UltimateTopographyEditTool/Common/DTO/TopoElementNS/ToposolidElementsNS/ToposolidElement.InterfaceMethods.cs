/*
 * Implements the ITopoElement members of a partial ToposolidElement that wraps the Revit Toposolid
 * held in _topoSolid. Most members return early when IsElemValid fails, giving null, an empty list
 * or zero. Crease editing goes through the element's SlabShapeEditor. InitPointsTree enables the
 * editor and rebuilds _slabShapeVerticesTree, which GetSlabVertex uses to snap line endpoints to
 * existing vertices before split lines are added. Deleting creases removes the topo points
 * collected from them and then adds points back at the same XYZ positions.
 */
using Autodesk.Revit.DB;
using RTree;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.IoC;
using MeshProcessing.Entities.DirectContextVisualisatorNS;
using MeshProcessing.Entities.DirectContextVisualisatorNS.VisualisationDataFactoryNS;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS.MeshByFacesDTO;
using UltimateTopographyEditTool.Entities.CommonToolsNS.VisualisationManagerNS;

namespace UltimateTopographyEditTool.Common.DTO.TopoElementNS.ToposolidElementsNS
{
    internal partial class ToposolidElement : ITopoElement
    {
        #region InterfaceMethods
        public void SetTypeId(ElementId newTypeId)
        {
            if (!IsElemValid()) { return; }
            _topoSolid.ChangeTypeId(newTypeId);
        }

        public IList<Face> GetCopyOfTopFaces()
        {
            return GetTopFacesFromNormals();
        }

        public IList<Curve> GetCurveEdges()
        {
            var topFaces = GetCopyOfTopFaces();
            return GetCurveEdgesFromFaces(topFaces);
        }

        /// <summary>
        /// Enables the editor and rebuilds the vertex tree from its current vertices. The caller
        /// receives the editor and disposes it. Call this before any GetSlabVertex lookup, because
        /// the tree only reflects the vertices present when it was built.
        /// </summary>
        public SlabShapeEditor InitPointsTree()
        {
            if (!IsElemValid()) { return null; }
            var slabShapeEditor = _topoSolid.GetSlabShapeEditor();
            Enable(slabShapeEditor);
            _slabShapeVerticesTree = CreateSlabVerticesTree(slabShapeEditor);
            return slabShapeEditor;
        }

        public IList<BoundingBoxXYZ> GetCommonBoundingBoxes(View view)
        {
            if (!IsElemValid()) { return null; }
            var mainBbox = _topoSolid.get_BoundingBox(view);
            // The whole-element box is appended last, after the subdivision boxes.
            return GetSubDivisionBBoxes(view).Append(mainBbox).ToList();
        }

        private IList<Element> GetTopoPoints()
        {
            return new FilteredElementCollector(Document)
                .OfClass(typeof(DirectShape))
                .Where(x => x.IsValidObject)
                .Where(x => IoCContainer.MarkStorage.IsMarked(x))
                .ToList();
        }

        public void InsertLinesAsCreases(IList<Line> lines)
        {
            if (!IsElemValid()) { return; }
            if (!lines.Any()) { return; }
            // When an outer transaction is already open, Revit would reject a second one, so this
            // method only starts and commits its own transaction when the document is not
            // modifiable.
            var isModifiable = Document.IsModifiable == true;
            using var tr = new Transaction(Document);
            if (!isModifiable)
            {
                tr.Start($"{nameof(ToposolidElement)}={nameof(InsertLinesAsCreases)}");
            }
            using var slabEditor = InitPointsTree();
            foreach (var line in lines)
            {
                // Both endpoints are snapped to existing slab vertices. Nulls and duplicates are
                // then removed, so a line with an unmatched end, or with both ends on the same
                // vertex, leaves fewer than two points and is skipped.
                var pts = Enumerable.Range(0, 2).Select(line.GetEndPoint).Select(GetSlabVertex);
                var pointsToCreate = pts.Where(x => x is not null).Distinct().ToList();
                if (pointsToCreate.Count != 2) { continue; }
                // With exactly two points, this loop runs once, for i = 0.
                for (int i = 0; i < pointsToCreate.Count - 1; i += 1)
                {
                    var point = pointsToCreate[i];
                    if (point is null) { continue; }
                    var secondPoint = pointsToCreate[i + 1];
                    if (secondPoint is null) { continue; }
                    var splitLines = slabEditor.AddSplitLine(point, secondPoint);
                    // Only split results holding at least two creases are passed on for topo point
                    // creation.
                    if (splitLines.Count < 2) { continue; }
                    CheckAndCreateMissedTopoPointsFromNewCreases(splitLines);
                }
            }
            if (!isModifiable)
            {
                tr.Commit();
            }
        }

        public IList<Line> GetCreasesAsLines()
        {
            if (!IsElemValid()) { return new List<Line>(); }
            return GetUserDefinedCreasesAsCurves();
        }

        public IList<EnvCrease> GetCreases()
        {
            using var slabEditor = _topoSolid.GetSlabShapeEditor();
            // The editor is enabled only when needed. Only user-defined creases are kept, each
            // wrapped in an EnvCrease.
            if (!slabEditor.IsEnabled) { Enable(slabEditor); }
            return slabEditor.SlabShapeCreases.Cast<SlabShapeCrease>()
                .Where(x => x.CreaseType.Equals(SlabShapeCreaseType.UserDefined))
                .Select(s => new EnvCrease(Document, s)).ToList();
        }

        public void DeleteCreases(IList<Line> creases)
        {
            if (!IsElemValid()) { return; }
            if (!creases.Any()) { return; }
            var itopoPoints = CollectPointsToDeleteFromCreases(creases);
            if (!itopoPoints.Any()) { return; }
            DeleteTopoPointsMain(itopoPoints);
            // Null entries are skipped, and each remaining point is re-added from its XYZPoint.
            AddPointsMain(itopoPoints.Where(x => x is not null).Select(s => s.XYZPoint).ToList());
        }

        public int GetInteriorPointsCount()
        {
            if (!IsElemValid()) { return 0; }
            using var slabEditor = _topoSolid.GetSlabShapeEditor();
            if (!slabEditor.IsEnabled) { Enable(slabEditor); }
            // Only interior vertices are counted.
            return slabEditor.SlabShapeVertices.Cast<SlabShapeVertex>()
                .Count(x => x.VertexType.Equals(SlabShapeVertexType.Interior));
        }

        public void Simplify(double percentageValue)
        {
            if (!IsElemValid()) { return; }
            using var trans = new Transaction(Document);
            // Unlike InsertLinesAsCreases, this always starts its own transaction. percentageValue
            // is passed unchanged to Toposolid.Simplify.
            trans.Start($"{nameof(ToposolidElement)}.=>Simplyfying");
            _topoSolid.Simplify(percentageValue);
            trans.Commit();
        }

        /// <summary>
        /// The add and remove accessors update the backing delegate epr with a compare-exchange
        /// loop. Each pass combines or removes the handler from the delegate it read, then retries
        /// until no other thread changed epr in between, so concurrent subscriptions are not lost.
        /// </summary>
        public event Action<UltimateTopographyEditTool.Common.EnumsNS.BufferType, System.Collections.Generic.IList<MeshProcessing.Entities.DirectContextVisualisatorNS.VisualisationData>> VisualisationChanged { add { Action<BufferType, IList<VisualisationData>> evntHndlr = epr; Action<BufferType, IList<VisualisationData>> action; do { action = evntHndlr; evntHndlr = System.Threading.Interlocked.CompareExchange(ref epr, (action + value), action); } while (!object.ReferenceEquals(evntHndlr, action)); } remove { Action<BufferType, IList<VisualisationData>> evntHndlr = epr; Action<BufferType, IList<VisualisationData>> action; do { action = evntHndlr; evntHndlr = System.Threading.Interlocked.CompareExchange(ref epr, (action - value), action); } while (!object.ReferenceEquals(evntHndlr, action)); } }
        #endregion
    }
}
