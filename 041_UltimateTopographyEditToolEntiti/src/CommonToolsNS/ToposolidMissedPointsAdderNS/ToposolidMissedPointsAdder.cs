/*
 * Adds to a toposolid's shape editor any of the given points that are not already among its slab
 * shape vertices. The editor is enabled first if needed, and the current vertex positions are
 * compared with the requested points through the injected comparer. Only the missing points are
 * sent to AddPoints. When that call throws, the method reads a point index from the exception
 * message, drops that point and every point before it, and retries with the rest. It stops when a
 * call succeeds, no index can be read, or nothing remains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsComparerNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidMissedPointsAdderNS
{
    internal class ToposolidMissedPointsAdder : IToposolidMissedPointsAdder
    {
        private readonly IPointsComparer _pointsComparer;
        
        public ToposolidMissedPointsAdder(IPointsComparer pointsComparer)
        {
            _pointsComparer = pointsComparer;
        }

        public void AddMissedPoints(Toposolid toposolid, IList<XYZ> points)
        {
            // Fewer than three points returns at once without enabling the editor.
            if (points.Count < 3)
            {
                return;
            }
            
            using var slabShapeEditor = toposolid.GetSlabShapeEditor();
            if (!slabShapeEditor.IsEnabled)
            {
                slabShapeEditor.Enable();
                // Regenerates before the vertices are read so the list below reflects the newly
                // enabled editor.
                toposolid.Document.Regenerate();
            }

            var toposolidSlabShapeVertices = slabShapeEditor.SlabShapeVertices.Cast<SlabShapeVertex>().Select(s => s.Position).ToList();
            var missedPoints = _pointsComparer.GetMissed(toposolidSlabShapeVertices, points);
            if (!missedPoints.Any())
            {
                return;
            }
            
            AddMissedPointsToToposolid(slabShapeEditor, missedPoints);
        }

        private void AddMissedPointsToToposolid(SlabShapeEditor slabShapeEditor, IList<XYZ> xyzes)
        {
            if (!xyzes.Any())
            {
                return;
            }

            var pointsToAdd = xyzes.ToList();
            while (pointsToAdd.Any())
            {
                try
                {
                    slabShapeEditor.AddPoints(pointsToAdd);
                    break;
                }
                catch (Exception e)
                {
                    // A null index means the message had no usable index, so adding is abandoned.
                    var incorrectIndex = GetIndexFromException(e.Message);
                    if (incorrectIndex == null)
                    {
                        return;
                    }

                    // If the failing point is the last one, nothing remains to retry.
                    if (incorrectIndex + 1 > pointsToAdd.Count - 1)
                    {
                        return;
                    }
                    
                    // Keeps only the points after the failing index: with 5 points and index 1,
                    // GetRange(2, 3) keeps points 2, 3 and 4.
                    pointsToAdd = pointsToAdd.GetRange(incorrectIndex.Value + 1, pointsToAdd.Count - 1 - (incorrectIndex.Value + 1) + 1);
                }
            }
        }

        private int? GetIndexFromException(string message)
        {
            var messageParsed = message.Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList();
            // Finds the literal token "{0}." among the space-separated words; the word right after
            // it is taken as the index.
            var element = messageParsed.FirstOrDefault(x => x.Equals("{0}."));
            if (element == null)
            {
                return null;
            }
            
            var i = messageParsed.IndexOf(element) + 1;
            
            while (true)
            {
                if (i > messageParsed.Count - 1)
                {
                    return null;
                }

                // A following word that is not an integer gives null rather than a guessed index.
                if (!int.TryParse(messageParsed[i], out var index))
                {
                    return null;
                }

                return index;
            }
        }
    }
}
