/*
 * Represents one side of a mesh triangle by its two vertex indices and their points. Equality and
 * hashing ignore the order of the indices, which lets grouping match the same side from two
 * neighbouring triangles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Services.Common;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed partial class MeshLineExtractor
{
    public sealed class TriangleEdge
    {
        private readonly IList<EnvPoint> _points;
        private readonly IList<uint> _indexPair;
        public TriangleEdge(MeshTriangle meshTriangle, int changeIndex)
        {
            // Pairs each vertex with the next one and wraps 2 back to 0, so indices 0 to 2 give
            // sides 0-1, 1-2 and 2-0.
            var nextChangeIndex = changeIndex == 2 ? 0 : changeIndex + 1;
            _points = GeneratePoints(meshTriangle, changeIndex, nextChangeIndex);
            _indexPair = GenerateIndexPair(meshTriangle, changeIndex, nextChangeIndex);

        }

        private IList<EnvPoint> GeneratePoints(MeshTriangle meshTriangle, int changeIndex, int nextChangeIndex)
        {
            return new List<EnvPoint>
            {
                meshTriangle.get_Vertex(changeIndex).ToEnvPoint(),meshTriangle.get_Vertex(nextChangeIndex).ToEnvPoint()

            };



        }

        private IList<uint> GenerateIndexPair(MeshTriangle meshTriangle, int changeIndex, int nextChangeIndex)
        {
            return new List<uint>
            {
                meshTriangle.get_Index(changeIndex), meshTriangle.get_Index(nextChangeIndex)
            };
        }


        public override bool Equals(object? obj)
        {
            if (obj is not TriangleEdge other)
            {
                return false;
            }

            // Checks that each of this edge's indices appears in the other's pair, so (4,7) equals
            // (7,4).
            return _indexPair.All(t => other._indexPair.Contains(t));

        }

        public override int GetHashCode()
        {
            // XOR does not depend on order, so reversed pairs hash alike. Example: 3^5 and 5^3
            // both give 6.
            return (int)_indexPair.Aggregate((f, s) => f ^ s);
        }
        /// <summary>
        /// 转为元组
        /// </summary>
        /// <returns></returns>
        public ValueTuple<EnvPoint, EnvPoint> GetEndpointPair()
        {
            return new ValueTuple<EnvPoint, EnvPoint>(_points[0], _points[1]);
        }

        public IRevitLine? ToLine()
        {
            // Returns null when the side is not longer than GlobalTolerance.MinLineLength.
            if (_points[0].DistanceTo(_points[1]) > GlobalTolerance.MinLineLength)
            {
                return new EnvLine(_points[0], _points[1]);
            }
            return null;
        }

    }
}
