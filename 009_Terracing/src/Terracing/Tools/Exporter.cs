/*
 * Collects triangle meshes as deduplicated vertices plus face index triples and writes them as a
 * Wavefront OBJ text file. Each vertex becomes a FactorPoint scaled to whole numbers, so points
 * agreeing to that precision share one VertexLookup entry and id. Export writes all vertices, then
 * faces with ids shifted to OBJ's 1-based numbering.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Terracing.Tools
{
    public class Exporter
    {
        /// <summary>
        /// Holds scaled whole-number coordinates, and these scaled values are what the file
        /// contains.
        /// </summary>
        public class FactorPoint : IComparable<FactorPoint>
        {
            public FactorPoint(XYZ point)
            {
                X = this.roundCoefficient(point.X);
                Y = this.roundCoefficient(point.Y);
                Z = this.roundCoefficient(point.Z);
            }

            public double X { get; set; } = 0;
            public double Y { get; set; } = 0;
            public double Z { get; set; } = 0;

            /// <summary>
            /// With Coefficient 100000, 1.23456789 rounds to 1.2346, scales to about 123460 and
            /// rounds to exactly 123460; the second round removes floating error from the
            /// multiplication.
            /// </summary>
            private double roundCoefficient(double a)
            {
                a = Math.Round(a, 4);
                var b = Exporter.Coefficient * a;
                var e = Math.Round(b);
                return e;
            }

            /// <summary>
            /// Compares X, then Y, then Z by truncated difference; with whole-number coordinates a
            /// difference is zero only when the values match.
            /// </summary>
            public int CompareTo(FactorPoint point)
            {
                int result = (int)(X - point.X);
                if (result.Equals(0))
                {
                    result = (int)(Y - point.Y);
                    if (result.Equals(0))
                    {
                        result = (int)(Z - point.Z);
                    }
                }
                return result;
            }
        }

        public class VertexLookup : Dictionary<FactorPoint, int>
        {
            public VertexLookup()
             : base(new PointComparer())
            {
            }

            /// <summary>
            /// Returns the stored id for a known point, or gives a new point the count before
            /// adding: 0, then 1, while a repeat of the first point returns 0.
            /// </summary>
            public int AddVertex(FactorPoint point)
            {
                int id = ContainsKey(point) ? this[point] : this[point] = Count;
                return id;
            }

            internal sealed class PointComparer : IEqualityComparer<FactorPoint>
            {
                public bool Equals(FactorPoint a, FactorPoint b)
                {
                    bool d;
                    d = a.CompareTo(b).Equals(0);
                    return d;
                }

                /// <summary>
                /// Hashes the coordinate text, so points equal under CompareTo give equal hashes.
                /// </summary>
                public int GetHashCode(FactorPoint a)
                {
                    var hashStr = a.X.ToString() + " " + a.Y.ToString() + " " + a.Z.ToString();
                    var hash = hashStr.GetHashCode();
                    return hash;
                }
            }
        }

        /// <summary>
        /// Scale used by every FactorPoint; points made under different values do not match.
        /// </summary>
        public static double Coefficient = 100000;
        private VertexLookup v;
        /// <summary>
        /// Flat list of vertex ids, three per triangle, in face order.
        /// </summary>
        private List<int> meshTriColors;

        public Exporter()
        {
            this.v = new VertexLookup();
            this.meshTriColors = new List<int>();
        }

        /// <summary>
        /// Adds every vertex once per facet; AddVertex ignores repeats, and each facet index is
        /// stored as the lookup index of the vertex it names.
        /// </summary>
        public void ConversionVertexesWithFacets(IList<XYZ> vertexes, IList<IList<int>> facets)
        {
            foreach (var facet in facets)
            {
                foreach (var vertex in vertexes)
                {
                    FactorPoint point = new FactorPoint(vertex);
                    this.v.AddVertex(point);
                }
                // Export reads ids in threes, so each facet should hold three indices into
                // vertexes.
                foreach (var index in facet)
                {
                    this.meshTriColors.Add(this.v.AddVertex(new FactorPoint(vertexes[index])));
                }
            }
        }

        public void СonversionMesh(Mesh mesh)
        {
            for (int ii = 0; ii < mesh.NumTriangles; ++ii)
            {
                MeshTriangle mt = mesh.get_Triangle(ii);
                for (int ki = 0; ki < 3; ++ki)
                {
                    XYZ vertice = mt.get_Vertex(ki);
                    FactorPoint point = new FactorPoint(vertice);
                    int id = this.v.AddVertex(point); // триангуляция
                    this.meshTriColors.Add(id);
                }
            }
        }

        /// <summary>
        /// Vertex lines must come out in id order, which relies on Keys enumerating in insertion
        /// order since no key is removed.
        /// </summary>
        public void Export(string path)
        {
            using (StreamWriter w = new StreamWriter(path))
            {
                foreach (FactorPoint p in this.v.Keys)
                {
                    w.WriteLine("v {0} {1} {2}", p.X, p.Y, p.Z);
                }
                int i = 0;
                // Reads three ids per face, so the list length must be a multiple of three.
                while (i < this.meshTriColors.Count)
                {
                    var a = this.meshTriColors[i++];
                    var b = this.meshTriColors[i++];
                    var c = this.meshTriColors[i++];
                    w.WriteLine("f {0} {1} {2}", a + 1, b + 1, c + 1);
                }
            }
        }
    }
}
