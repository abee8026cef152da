/*
 * Implements the ITopoElement operations for a Revit toposolid by working through its slab shape
 * editor. It builds a vertex lookup tree, turns lines into user-drawn creases and reads them back,
 * deletes creases by rebuilding their points, counts interior points, and simplifies the solid.
 * Most entry points return null, empty, zero or nothing when IsElemValid fails; GetCreases skips
 * that check.
 */
using UltimateTopographyEditTool.Common.Extensions;
using System.Linq;
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using MeshProcessing.Entities.DirectContextVisualisatorNS;
using System.Collections;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Tests.ResultsViewNS.MVVM.ViewModel;
using View = Autodesk.Revit.DB.View;

namespace UltimateTopographyEditTool.Common.DTO.TopoElementNS.ToposolidElementsNS
{
    internal partial class ToposolidElement : ITopoElement
    {
        /// <summary>
        /// Enables the editor and rebuilds _slabShapeVerticesTree from it. It returns the same
        /// editor so the caller can split it; GetSlabVertex needs this tree to be current.
        /// </summary>
        public SlabShapeEditor? InitPointsTree()
        {
            if (IsElemValid() == false)
                return null;
            var slabShapeEditor = _topoSolid.GetSlabShapeEditor();
            Enable(slabShapeEditor);
            _slabShapeVerticesTree = CreateSlabVerticesTree(slabShapeEditor);
            return slabShapeEditor;
        }

        public IList<BoundingBoxXYZ>? GetCommonBoundingBoxes(View? view)
        {
            if (IsElemValid() == false)
                return null;

            var bb = _topoSolid.get_BoundingBox(view);
            // The subdivision boxes come first and the box of the whole toposolid is appended
            // last.
            return GetSubDivisionBBoxes(view).Append(bb).ToList();
        }

        private IList<Element> GetTopoPoints()
        {
            // Keeps only DirectShape elements that are still valid and are flagged in the shared
            // mark storage.
            return new FilteredElementCollector(Document).
                OfClass(typeof(DirectShape)).
                Where(x => x.IsValidObject).
                Where(x => IoCContainer.MarkStorage.IsMarked(x)).
                ToList();
        }

        public void InsertLinesAsCreases(IList<Line>? lines)
        {
            if (IsElemValid() == false)
                return;
            if (lines.Any() == false)
                return;
            // A transaction starts only when the document is not already modifiable, and the
            // commit below follows the same flag. Inside a caller's transaction, the changes
            // become part of it.
            var isModifiable = Document.IsModifiable is true;
            using var transaction = new Transaction(Document);
            if (isModifiable == false)
                transaction.Start(968.ToLocalized());
            using var slabShapeEditor = InitPointsTree();


            foreach (var line in lines)
            {
                // Each endpoint is mapped to an existing slab vertex. Unmatched ends are dropped,
                // and Distinct merges ends that hit the same vertex, so such lines fail the count
                // check below.
                var slabVertices = Enumerable.Range(0, 2).
                    Select(line.GetEndPoint).
                    Select(GetSlabVertex).
                    Where(x => x is not null).
                    Distinct().
                    ToList();

                if (slabVertices.Count != 2)
                    continue;

                // With exactly two vertices this loop runs once, for i = 0.
                for (int i = 0; i < slabVertices.Count - 1; i += 1)
                {
                    var start = slabVertices[i];
                    if (start is null)
                        continue;
                    var end = slabVertices[i + 1];
                    if (end is null)
                        continue;

                    var crease = slabShapeEditor?.AddSplitLine(start, end);
                    // Only split results holding at least two creases are passed to
                    // CheckAndCreateMissedTopoPointsFromNewCreases.
                    if(crease.Count < 2)
                        continue;
                    CheckAndCreateMissedTopoPointsFromNewCreases(crease);
                }
            }
            if (isModifiable == false)
                transaction.Commit();
        }

        public IList<Line>? GetCreasesAsLines()
        {
            // An invalid element yields an empty list, not null.
            return IsElemValid() == false ? [] : GetUserDefinedCreasesAsCurves();
        }

        public IList<EnvCrease> GetCreases()
        {
            // The editor is enabled if needed, and only UserDrawn creases are kept, each wrapped
            // in an EnvCrease tied to this document.
            using var slabShapeEditor = _topoSolid.GetSlabShapeEditor();

            if (slabShapeEditor.IsEnabled == false)
                Enable(slabShapeEditor);

            return slabShapeEditor.
                   SlabShapeCreases.
                   Cast<SlabShapeCrease>().
                   Where(x => x.CreaseType.Equals(SlabShapeCreaseType.UserDrawn)).
                   Select(s => new EnvCrease(Document, s)).
                   ToList();
        }


        public void DeleteCreases(IList<Line>? creases)
        {
            if (IsElemValid() == false)
                return;
            if (creases.Any() == false)
                return;
            // The points are gathered before deleting, so their positions are still available for
            // re-adding.
            var topoPoints = CollectPointsToDeleteFromCreases(creases);
            if (topoPoints.Any() == false)
                return;
            DeleteTopoPointsMain(topoPoints);
            // Points are re-added at the same XYZ positions, skipping null entries, so the surface
            // keeps those points without the deleted creases.
            AddPointsMain(topoPoints.Where(x => x is not null).Select(s => s.XYZPoint).ToList());
        }


        public int GetInteriorPointsCount()
        {
            if (IsElemValid() == false)
                return 0;
            using var slabShapeEditor = _topoSolid.GetSlabShapeEditor();

            if (slabShapeEditor.IsEnabled == false)
                Enable(slabShapeEditor);

            // Only Interior vertices are counted, so boundary vertices are excluded.
            return slabShapeEditor.SlabShapeVertices.Cast<SlabShapeVertex>().Count(x =>
                x.VertexType.Equals(SlabShapeVertexType.Interior));
        }

        public void Simplify(double percentageValue)
        {
            if (IsElemValid() == false)
                return;
            // Unlike InsertLinesAsCreases, this always starts its own transaction. percentageValue
            // is passed unchanged to Toposolid.Simplify.
            using var tGroup = new Transaction(Document);
            tGroup.Start(569.ToLocalized());
            _topoSolid.Simplify(percentageValue);
            tGroup.Commit();
        }

        public event Action<BufferType, IList<VisualisationData>?>? VisualisationChanged;
    }
}
