/*
 * Adds the target points that a toposolid's current shape vertices lack. The editor is enabled and
 * the document regenerated if needed, then the vertex positions are compared with the points
 * through the points comparer at a 0.001 tolerance, and the missing ones are passed to AddPoints.
 * When AddPoints throws, the error message is parsed for the index of the rejected point, and the
 * call is retried with only the points after it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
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
            if (points.Count == 0)
            {
                return;
            }

            using var slabShapeEditor = toposolid.GetSlabShapeEditor();
            if (!slabShapeEditor.IsEnabled)
            {
                slabShapeEditor.Enable();
                toposolid.Document.Regenerate();
            }

            var toposolidPoints = slabShapeEditor.SlabShapeVertices
                .Cast<SlabShapeVertex>()
                .Select(s => s.Position)
                .ToList();

            var missed = _pointsComparer.GetMissed(toposolidPoints, points, false, 0.001);

            if (missed.Any())
            {
                AddMissedPointsToToposolid(slabShapeEditor, missed);
            }
        }

        private void AddMissedPointsToToposolid(SlabShapeEditor slabShapeEditor, IList<XYZ> xyzes)
        {
            if (!xyzes.Any())
            {
                return;
            }

            var points = xyzes.ToList();
            // Example: with five points and a message naming Item 2, the list becomes points 3 and
            // 4 and AddPoints runs again; the loop ends on success, on an unparsable message, or
            // when the reported index is the last one.
            while (points.Any() == true)
            {
                try
                {
                    slabShapeEditor.AddPoints(points);
                }
                catch (Exception e)
                {
                    int? index = GetIndexFromException(e.Message);
                    if (!index.HasValue)
                    {
                        return;
                    }

                    if (index.Value + 1 > points.Count - 1)
                    {
                        return;
                    }

                    points = points.GetRange(index.Value + 1, points.Count - 1 - (index.Value + 1) + 1);

                    continue;
                }

                break;
            }
        }

        private int? GetIndexFromException(String message)
        {
            // The index is the token directly after the first word that is exactly Item; a
            // neighbouring token such as "2," fails TryParse and yields null.
            var splitted = message.Split(new[] { ' ' }, StringSplitOptions.None).ToList();

            var afterItemkeyword = splitted.FirstOrDefault(x => x.Equals("Item"));

            if (afterItemkeyword == null)
            {
                return null;
            }

            var indexOfAfterItemKeyword = splitted.IndexOf(afterItemkeyword) + 1;

            if (indexOfAfterItemKeyword > splitted.Count - 1)
            {
                return null;
            }

            if (!Int32.TryParse(splitted[indexOfAfterItemKeyword], out var index))
            {
                return null;
            }

            return index;
        }
    }
}
