/*
 * Holds one mesh for custom drawing, either as a Revit Mesh with a normal and colour, or copied
 * into plain lists of vertices, triangle index triples and edge segments. Each constructor fills a
 * different subset of these fields. IsMoved doubles as a highlight switch by replacing the colour.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlignmentCreator.DirectContext.Data
{
    public class MeshInfo
    {
        public string Id = string.Empty;
        private Document _doc;
        private UIView _uIView;
        public Mesh Mesh;
        private bool _isMoved = false;
        public bool MoveAlongPlaneXY = false;
        public XYZ Normal;
        private XYZ _center;

        public ColorWithTransparency ColorWithTransparency = new ColorWithTransparency(0, 0, 0, 0);

        public List<XYZ> Vertices = new List<XYZ>();
        public List<List<int>> TriangleIndices = new List<List<int>>();
        public List<List<XYZ>> Edges = new List<List<XYZ>>();
        /// <summary>
        /// This constructor assigns only a fresh lower-case GUID as Id, plus the document and view;
        /// the geometry lists stay empty.
        /// </summary>
        public MeshInfo(Document doc, UIView uIView)
        {
            Id = Guid.NewGuid().ToString().ToLower();
            _doc = doc;
            _uIView = uIView;
        }

        /// <summary>
        /// This constructor keeps the Mesh itself, which is what DrawingServerProcessing reads; Id
        /// keeps its initial value because no GUID is assigned here.
        /// </summary>
        public MeshInfo(Mesh mesh, XYZ normal, ColorWithTransparency color)
        {
            Mesh = mesh;
            Normal = normal;
            ColorWithTransparency = color;
        }

        /// <summary>
        /// This constructor copies the mesh into Vertices, TriangleIndices and Edges instead of
        /// storing it in Mesh; when color is null, the default colour stays.
        /// </summary>
        public MeshInfo(Document doc, UIView uiView, Mesh mesh, XYZ normal, ColorWithTransparency color = null)
        {
            _doc = doc;
            _uIView = uiView;
            if (color != null)
            {
                ColorWithTransparency = color;
            }
            Normal = normal;

            Vertices = mesh.Vertices.ToList();
            for (int i = 0; i < mesh.NumTriangles; i++)
            {
                MeshTriangle triangle = mesh.get_Triangle(i);
                List<int> indices = Enumerable.Range(0, 3).Select(index => (int)triangle.get_Index(index)).ToList();
                TriangleIndices.Add(indices);

                List<XYZ> points = Enumerable.Range(0, 3).Select(index => triangle.get_Vertex(index)).ToList();
                // Each triangle adds three segments, A-B, B-C and C-A, with nextIndex wrapping
                // from 2 back to 0; an edge shared by two triangles is therefore stored twice.
                for (int index = 0; index < points.Count; index++)
                {
                    int nextIndex = index.Equals(points.Count - 1) ? 0 : index + 1;
                    Edges.Add(new List<XYZ> { points[index], points[nextIndex] });
                }
            }
            Id = Guid.NewGuid().ToString().ToLower();
        }

        public MeshInfo(Document doc, UIView uiView, Solid solid, ColorWithTransparency color = null)
        {
        }

        /// <summary>
        /// Setting true switches the colour to (0, 0, 255) and setting false switches it back to
        /// (0, 0, 0), both with transparency 0; either way, any colour set earlier is discarded.
        /// </summary>
        public bool IsMoved { get => _isMoved; set { _isMoved = value; ColorWithTransparency = value ? new ColorWithTransparency(0, 0, 255, 0) : new ColorWithTransparency(0, 0, 0, 0); } }
        public XYZ Center { get => _center; set => _center = value; }
    }
}
