/*
 * Enlarges a topography surface by adding four points placed far outside its bounding box, so that
 * its footprint grows well past the current extent. The points are added inside a topography edit
 * scope opened on the surface, with a transaction nested in that scope. The transaction is
 * committed before the scope.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.Exceptions;
using InsertCivilData.Common;

namespace InsertCivilData.Entities.TopoExpanderNS
{
    internal class TopoExpander : ITopoExpander
    {
        public void Expand(TopographySurface topo)
        {
            var bBox = topo.get_BoundingBox(null);
            var points = GetPointsFromBBox(bBox);
            using var scope = new TopographyEditScope(topo.Document, "Expand BBOX");
            scope.Start(topo.Id);
            using var trans = new Transaction(topo.Document);
            trans.Start("Expand BBOX");
            topo.AddPoints(points);
            trans.Commit();
            scope.Commit(new EmptyFailurePreprocessor());
        }

        private IList<XYZ> GetPointsFromBBox(BoundingBoxXYZ bBox)
        {
            const double offsetCoef = 2.0;

            var midZpt = (bBox.Max.Z + bBox.Min.Z) * 0.5;
            var p0 = new XYZ(bBox.Min.X, bBox.Min.Y, midZpt);
            var p1 = new XYZ(bBox.Max.X, bBox.Max.Y, midZpt);
            var p2 = new XYZ(p0.X, p1.Y, midZpt);
            var p3 = new XYZ(p1.X, p0.Y, midZpt);
            var points = new List<XYZ> { p0, p1, p2, p3 };
            var center = (p0 + p1) * 0.5;
            var dx = Math.Abs(p1.X - p2.X);
            var dy = Math.Abs(p2.Y - p0.Y);
            // The corners sit at mid height, so each push away from the centre is horizontal.
            // Example: a 10 by 4 box gives an offset of 20, and each corner moves 20 units outward
            // along its diagonal from the centre.
            var offset = offsetCoef * Math.Max(dx, dy);
            return points.Select(s => s + (s - center).Normalize() * offset).ToList();
        }
    }
}
