/*
 * Collects triangles from Revit meshes or vertex/facet lists and writes them as OBJ-style "v" and
 * "f" text lines. Each vertex is scaled and rounded into a FactorPoint, and VertexLookup maps
 * equal points to one shared index. Triangles holds those indices three per triangle, and Export
 * writes the scaled coordinates of Vertices.Keys followed by the facets.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Mesh = Autodesk.Revit.DB.Mesh;


namespace Terracing.Tools
{
    public class Exporter
    {
        private const string mtlVertex = "v {0} {1} {2}";
        private const string mtlFacet = "f {0} {1} {2}";

        /// <summary>
        /// Shared by every FactorPoint, so changing it rescales all points created afterwards.
        /// </summary>
        public static double Coefficient = 100000;
        private VertexLookup Vertices;
        private List<int> Triangles;

        public Exporter()
        {
            Vertices = new VertexLookup();
            Triangles = new List<int>();
        }

        /// <summary>
        /// Each facet entry is stored as the index that AddVertex returns for the vertex it
        /// names. The vertex loop runs once per facet, so its result depends on how many facets
        /// there are.
        /// </summary>
        public void ConversionVertexesWithFacets(IList<XYZ> vertexes, IList<IList<int>> facets)
        {
            foreach (var facet in facets)
            {
                foreach ( var vertex in vertexes)
                {
                    var point = new FactorPoint(vertex);

                    var index = Vertices.AddVertex(point);
                }
                // Each facet entry must be a valid position in vertexes.
                foreach (var item in facet)
                    Triangles.Add(Vertices.AddVertex(new FactorPoint(vertexes[item])));
            }
        }

        /// <summary>
        /// Adds each triangle's three vertices in order, reusing the index of any vertex already
        /// seen.
        /// </summary>
        public void СonversionMesh(Mesh mesh)
        {
            for (var i = 0; i < mesh.NumTriangles; i++)
            {
                var triangle = mesh.get_Triangle(i);
                for (var j = 0; j < 3; j++)
                {
                    var vertex = triangle.get_Vertex(j);

                    var point = new FactorPoint(vertex);

                    var index = Vertices.AddVertex(point);
                    Triangles.Add(index);
                }
            }

        }

        public void Export(string path)
        {
            using (var writer = new StreamWriter(path))
            {
                foreach (var vertex in Vertices.Keys)
                    writer.WriteLine(mtlVertex, vertex.X, vertex.Y, vertex.Z);

                var i = 0;
                // Reads three indices per line, so Triangles.Count must be a multiple of three or
                // indexing runs past the end.
                while (i < Triangles.Count)
                {
                    var a = Triangles[i++];
                    var b = Triangles[i++];
                    var c = Triangles[i++];

                    // OBJ indices are 1-based, while VertexLookup numbers from 0.
                    writer.WriteLine(mtlFacet, a  + 1, b + 1, c + 1);
                }
            }
        }

        public class FactorPoint : System.IComparable<FactorPoint>
        {
            public double X { get; set; } = 0;
            public double Y { get; set; } = 0;
            public double Z { get; set; } = 0;

            private double ConvertToIntWithCoefficient(double value)
            {
                // For example, 0.123456 rounds to 0.1235 and, with Coefficient 100000, becomes
                // 12350.
                value = System.Math.Round(value, 4);
                var x = Coefficient * value;
                var roundedValue = System.Math.Round(x);
                return roundedValue;
            }
            public FactorPoint(XYZ point)
            {
                X = ConvertToIntWithCoefficient(point.X);
                Y = ConvertToIntWithCoefficient(point.Y);
                Z = ConvertToIntWithCoefficient(point.Z);
            }
            
            public int CompareTo(FactorPoint point)
            {
                // Differences are truncated to int, so points whose scaled coordinates differ by
                // less than 1 compare equal.
                var result = (int)(X - point.X);
                if (result == 0)
                {
                    result = (int)(Y - point.Y);
                    if (result == 0)
                    {
                        result = (int)(Z - point.Z);
                    }
                }
                return result;
            }
        }

        public class VertexLookup : Dictionary<FactorPoint, int>
        {
            private class PointIntEqualityComparer : IEqualityComparer<FactorPoint>
            {
               
                public bool Equals(FactorPoint point1, FactorPoint point2)
                {
                   var result = point1.CompareTo(point2) == 0;
                   return result;
                }

                public int GetHashCode(FactorPoint point)
                {
                    // Points equal under CompareTo with whole scaled values format to the same
                    // string and so share a hash.
                    var hashCode = point.X + ";" + point.Y + ";" + point.Z;
                    var result = hashCode.GetHashCode();
                    return result;
                }
            }


            
            public VertexLookup() : base(new PointIntEqualityComparer()) { }

            public int AddVertex(FactorPoint point)
            {
                // A new point gets the current Count, so indices run 0, 1, 2 in insertion order; a
                // repeat of the first point returns 0.
                var result = ContainsKey(point)
                    ? this[point]
                    : this[point] = Count;
                return result;
            }
        }
    }
}
