/*
 * Computes the target isogypsum elevations for a floor, either over a whole solid or over one mesh
 * triangle clipped to the floor's bounding box. Both overloads snap the lowest height down to a
 * multiple of step. They pass that start, the top height and the step to IsogypsumElevations. The
 * solid overload uses absolute Z and ignores elevationBaseId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AI.RevitFloorIsogypsumGenerator.Utils.Extensions;
using Autodesk.Revit.DB;

namespace AI.RevitFloorIsogypsumGenerator.Entities.Isogypsums
{
    /// <summary>
    /// Представляет фабрику, позволяющую создавать перечень целевых высотных
    /// отметок изогипс для разрезов решетки треугольников полов.
    /// </summary>
    public class IsogypsumElevationsFactory
        : IIsogypsumElevationsFactory
    {
        /// <summary>
        /// Создает новый экземпляр класса
        /// <see cref="IsogypsumElevationsFactory"/>.
        /// </summary>
        public IsogypsumElevationsFactory()
        {
        }

        /// <inheritdoc/>
        public IEnumerable<double> CreateIsogypsumElevations(
            Solid floor, double step, string elevationBaseId)
        {
            var boundingBox = floor.GetBoundingBox();

            var floorMinElevation =
                boundingBox.Transform.OfPoint(boundingBox.Min).Z;

            var floorMaxElevation =
                boundingBox.Transform.OfPoint(boundingBox.Max).Z;

            // The (int) cast truncates toward zero, so for negative heights one extra step is
            // subtracted to move the start downward instead of upward.
            var isUnderzero = floorMinElevation < 0 ? 1 : 0;

            // With min -2.5 and step 1: -2.5 - 1 = -3.5, truncated to -3, giving -3. With min 2.5:
            // 2.5 truncated to 2, giving 2.
            var initialElevation =
                (int)(floorMinElevation / step - isUnderzero) * step;

            IEnumerable<double> result = new IsogypsumElevations(
                initialElevation, floorMaxElevation, step);

            return result;
        }

        /// <inheritdoc/>
        public IEnumerable<double> CreateIsogypsumElevations(
            HostObject floor, MeshTriangle triangle,
            double step, string elevationBaseId)
        {
            var boundingBox = floor.get_BoundingBox(null);

            var triangleMinimalElevation =
                Enumerable.Range(0, 3).Select(triangle.get_Vertex).Min(
                    vertex => vertex.Z);

            var triangleMaximalElevation =
                Enumerable.Range(0, 3).Select(triangle.get_Vertex).Max(
                    vertex => vertex.Z);

            var baseElevation =
                ElevationHelper.ResolveElevation(
                    floor.Document, elevationBaseId);

            // Clipping the triangle's Z range to the floor's bounding box keeps the elevations
            // inside the floor.
            var floorHeight =
                Math.Max(triangleMinimalElevation, boundingBox.Min.Z);

            var isUnderzero = floorHeight - baseElevation < 0 ? 1 : 0;

            var floorMaxHeight =
                Math.Min(triangleMaximalElevation, boundingBox.Max.Z);

            // Snapping is done relative to the base. With height 10.7, base 2 and step 0.5: 8.7 /
            // 0.5 = 17.4, truncated to 17, so 17 * 0.5 + 2 = 10.5.
            var initialElevation =
                (int)((floorHeight - baseElevation) / step - isUnderzero)
                * step + baseElevation;

            IEnumerable<double> result = new IsogypsumElevations(
                initialElevation, floorMaxHeight, step);

            return result;
        }
    }
}
