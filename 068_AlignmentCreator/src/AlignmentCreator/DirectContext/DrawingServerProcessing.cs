/*
 * Fills DirectContext3D vertex and index buffers for custom drawing in Revit. ProcessFaces packs
 * the Mesh of every MeshInfo in a RenderingPassBufferStorage into one coloured triangle batch, and
 * ProcessEdges packs the storage's point lists into one line batch. Both also set the storage's
 * vertex format and effect instance from the same format bits. Buffer sizes come from the
 * storage's VertexBufferCount and PrimitiveCount, which must already match the total vertices and
 * triangles or lines. The remaining helpers derive colours from materials, and build and
 * immediately flush a coloured polyline.
 */
using AlignmentCreator.DirectContext.Data;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.DirectContext3D;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlignmentCreator.DirectContext
{
    public static class DrawingServerProcessing
    {
        public static void ProcessFaces(RenderingPassBufferStorage bufferStorage)
        {
            // vertexOffsets[k] is the position of mesh k's first vertex in the shared buffer; it
            // starts at 0 and grows by each mesh's vertex count.
            List<int> vertexOffsets = new List<int>();
            List<MeshInfo> meshes = bufferStorage.Meshes;
            if (meshes.Count == 0)
            {
                return;
            }
            // Because this is fixed to false, only the PositionColored branch runs and
            // meshInfo.Normal is not used.
            bool useNormals = false;
            bufferStorage.FormatBits = ((!useNormals) ? VertexFormatBits.PositionColored : VertexFormatBits.PositionNormalColored);
            int vertexBufferSize = ((!useNormals) ? VertexPositionColored.GetSizeInFloats() : VertexPositionNormalColored.GetSizeInFloats()) * bufferStorage.VertexBufferCount;
            vertexOffsets.Add(0);
            bufferStorage.VertexBuffer = new VertexBuffer(vertexBufferSize);
            // The buffer must be mapped before its stream can be written and unmapped before
            // drawing; the same holds for the index buffer below.
            bufferStorage.VertexBuffer.Map(vertexBufferSize);
            if (useNormals)
            {
                VertexStreamPositionNormalColored vertexStreamPositionNormalColored = bufferStorage.VertexBuffer.GetVertexStreamPositionNormalColored();
                foreach (MeshInfo meshInfo in meshes)
                {
                    Mesh mesh = meshInfo.Mesh;
                    foreach (XYZ vertex in mesh.Vertices)
                    {
                        vertexStreamPositionNormalColored.AddVertex(new VertexPositionNormalColored(vertex, meshInfo.Normal, meshInfo.ColorWithTransparency));
                    }
                    vertexOffsets.Add(vertexOffsets.Last() + mesh.Vertices.Count);
                }
            }
            else
            {
                VertexStreamPositionColored vertexStreamPositionColored = bufferStorage.VertexBuffer.GetVertexStreamPositionColored();
                foreach (MeshInfo meshInfo in meshes)
                {
                    Mesh mesh = meshInfo.Mesh;
                    foreach (XYZ vertex in mesh.Vertices)
                    {
                        vertexStreamPositionColored.AddVertex(new VertexPositionColored(vertex, meshInfo.ColorWithTransparency));
                    }
                    vertexOffsets.Add(vertexOffsets.Last() + mesh.Vertices.Count);
                }
            }
            bufferStorage.VertexBuffer.Unmap();
            int meshIndex = 0;
            // The size in short ints is the triangle count times the shorts per IndexTriangle, so
            // PrimitiveCount has to equal the triangle total across all meshes.
            bufferStorage.IndexBufferCount = bufferStorage.PrimitiveCount * IndexTriangle.GetSizeInShortInts();
            int indexBufferCount = bufferStorage.IndexBufferCount;
            bufferStorage.IndexBuffer = new IndexBuffer(indexBufferCount);
            bufferStorage.IndexBuffer.Map(indexBufferCount);
            IndexStreamTriangle indexStreamTriangle = bufferStorage.IndexBuffer.GetIndexStreamTriangle();
            foreach (MeshInfo meshInfo in meshes)
            {
                Mesh mesh = meshInfo.Mesh;
                // Mesh-local indices are shifted by the mesh's offset. For example, meshes with 4
                // and 6 vertices give offsets 0, 4 and 10, so the second mesh's triangle (0, 1, 2)
                // becomes (4, 5, 6).
                int vertexOffset = vertexOffsets[meshIndex];
                for (int i = 0; i < mesh.NumTriangles; i++)
                {
                    MeshTriangle meshTriangle = mesh.get_Triangle(i);
                    indexStreamTriangle.AddTriangle(new IndexTriangle(vertexOffset + (int)meshTriangle.get_Index(0), vertexOffset + (int)meshTriangle.get_Index(1), vertexOffset + (int)meshTriangle.get_Index(2)));
                }
                meshIndex++;
            }
            bufferStorage.IndexBuffer.Unmap();
            // The format and effect are built from the same bits as the vertex buffer, so the
            // stored vertices and their declared layout agree.
            bufferStorage.VertexFormat = new VertexFormat(bufferStorage.FormatBits);
            bufferStorage.EffectInstance = new EffectInstance(bufferStorage.FormatBits);
        }

        public static void ProcessEdges(RenderingPassBufferStorage bufferStorage)
        {
            if (!bufferStorage.Edges.Any())
            {
                return;
            }
            // Edges carry positions only, so no colour is written into this vertex buffer.
            bufferStorage.FormatBits = VertexFormatBits.Position;
            int vertexBufferSize = VertexPosition.GetSizeInFloats() * bufferStorage.VertexBufferCount;
            List<int> edgeOffsets = new List<int> {0};
            bufferStorage.VertexBuffer = new VertexBuffer(vertexBufferSize);
            bufferStorage.VertexBuffer.Map(vertexBufferSize);
            VertexStreamPosition vertexStreamPosition = bufferStorage.VertexBuffer.GetVertexStreamPosition();
            foreach (IList<XYZ> edge in bufferStorage.Edges)
            {
                foreach (XYZ point in edge)
                {
                    vertexStreamPosition.AddVertex(new VertexPosition(point));
                }
                // Each point list is treated as a polyline: n points add n vertices and n - 1
                // lines, so PrimitiveCount must equal the sum of n - 1 over all lists.
                edgeOffsets.Add(edgeOffsets.Last() + edge.Count);
            }
            bufferStorage.VertexBuffer.Unmap();
            int edgeIndex = 0;
            bufferStorage.IndexBufferCount = bufferStorage.PrimitiveCount * IndexLine.GetSizeInShortInts();
            bufferStorage.IndexBuffer = new IndexBuffer(bufferStorage.IndexBufferCount);
            bufferStorage.IndexBuffer.Map(bufferStorage.IndexBufferCount);
            IndexStreamLine indexStreamLine = bufferStorage.IndexBuffer.GetIndexStreamLine();
            foreach (IList<XYZ> edge in bufferStorage.Edges)
            {
                // For example, lists of 2 and 3 points give offsets 0, 2 and 5, producing lines
                // (0, 1), then (2, 3) and (3, 4).
                int vertexOffset = edgeOffsets[edgeIndex];
                for (int i = 1; i < edge.Count; i++)
                {
                    indexStreamLine.AddLine(new IndexLine(vertexOffset + i - 1, vertexOffset + i));
                }
                edgeIndex++;
            }
            bufferStorage.IndexBuffer.Unmap();
            bufferStorage.VertexFormat = new VertexFormat(bufferStorage.FormatBits);
            bufferStorage.EffectInstance = new EffectInstance(bufferStorage.FormatBits);
        }
        public static ColorWithTransparency GetColorWithTransparency(TopographySurface topographySurface)
        {
            // When the surface's material id does not resolve to a Material, a fixed fallback
            // colour with transparency 0 is returned.
            if (topographySurface.Document.GetElement(topographySurface.MaterialId) is Material material)
            {
                return GetColorFromMaterial(material);
            }
            return new ColorWithTransparency(143, 122, 109, 0);
        }

        public static ColorWithTransparency GetColorFromMaterial(Material material)
        {
            // Material transparency is a 0–100 percentage, scaled here to 0–255 and truncated by
            // the cast; for example, 50 gives 127.5, which is stored as 127.
            return new ColorWithTransparency(material.Color.Red, material.Color.Green, material.Color.Blue, (uint)(material.Transparency / 100f * 255f));
        }

        public static VertexBuffer GetVertexBuffer(List<XYZ> vertices, ColorWithTransparency colorWithTransparency)
        {
            // The size is the floats per coloured vertex times the point count, and every vertex
            // gets the same colour.
            int bufferSize = VertexPositionColored.GetSizeInFloats() * vertices.Count;
            VertexBuffer vertexBuffer = new VertexBuffer(bufferSize);
            vertexBuffer.Map(bufferSize);
            var stream = vertexBuffer.GetVertexStreamPositionColored();
            vertices.ForEach(p => stream.AddVertex(new VertexPositionColored(p, colorWithTransparency)));
            vertexBuffer.Unmap();
            return vertexBuffer;
        }
        public static void DrawLines(View view, List<XYZ> points, ColorWithTransparency colorWithTransparency, bool projectOnViewPlane = false)
        {
            // Fewer than two points cannot form a segment, so nothing is drawn.
            if (points.Count < 2)
            {
                return;
            }
            if (projectOnViewPlane)
            {
                points = PointCloudAnalyzer.Model.CoordinationUtils.ProjectOnViewPlane(view, points);
            }
            VertexBuffer vertices = GetVertexBuffer(points, colorWithTransparency);
            // Consecutive points are joined: 4 points give 3 lines with indices (0, 1), (1, 2) and
            // (2, 3), and an index buffer of three IndexLine sizes.
            var lineCount = points.Count - 1;
            int sizeInShortInts = lineCount * IndexLine.GetSizeInShortInts();

            IndexBuffer indexBuffer = new IndexBuffer(sizeInShortInts);
            indexBuffer.Map(sizeInShortInts);
            var stream = indexBuffer.GetIndexStreamLine();
            for (int i = 0; i < lineCount; i++)
            {
                stream.AddLine(new IndexLine(i, i + 1));
            }
            indexBuffer.Unmap();

            EffectInstance effectInstance = new EffectInstance(VertexFormatBits.PositionColored);
            VertexFormat vertexFormat = new VertexFormat(VertexFormatBits.PositionColored);

            // This draws right away through DrawContext.FlushBuffer, so the method belongs inside
            // a DirectContext3D server's render call; the buffers are created anew on every call.
            DrawContext.FlushBuffer(vertices, points.Count, indexBuffer, sizeInShortInts, vertexFormat, effectInstance, PrimitiveType.LineList, 0, lineCount);
        }
    }
}
