/*
 * Draws transient geometry through Revit's DirectContext3D. DrawMeshes packs every mesh of a
 * RenderBatch into one shared vertex buffer and one shared index buffer. It shifts each mesh's
 * triangle indices by the number of vertices written before that mesh, then gives the batch a
 * matching vertex format and effect. DrawPolyline builds its own small buffers for a point list
 * and flushes them straight away as a line list. The Curve overload tessellates each curve and
 * passes the points to DrawPolyline.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.DirectContext3D;

/// <summary>
/// Визуализация контуров
/// </summary>
internal static class TransientDrawing
{
    /// <summary>
    /// Визуализировать список объектов 
    /// </summary>
    /// <param name="batch"></param>
    public static void DrawMeshes(RenderBatch batch)
    {
        var render = batch.GetGeometries();
        // An empty batch returns before any zero-sized buffer is created.
        if (render.Count == 0)
        {
            return;
        }

        List<int> listOfSizes = new List<int>();
        // This flag picks the vertex layout and stream; while it is false, the position-plus-color
        // branch runs.
        bool hasNormals = false;
        batch.SetVertexFormatBits((hasNormals) ? VertexFormatBits.PositionNormalColored : VertexFormatBits.PositionColored);
        // The size is in floats: floats per vertex times the batch's vertex count, which must
        // equal the total vertices added below.
        var sizeAll = ((hasNormals) ? VertexPositionNormalColored.GetSizeInFloats() : VertexPositionColored.GetSizeInFloats()) * batch.GetVertexCount();
        // listOfSizes holds running vertex totals: meshes with 4 and 6 vertices give [0, 4, 10],
        // so entry i is where mesh i starts.
        listOfSizes.Add(0);
        // 1.(Set number of verticies when buffer object is created)
        batch.SetVertexBuffer(new VertexBuffer(sizeAll));
        // 2.(Set number of VertexPositionColor * number of verticies when buffer is "Mapped")
        batch.GetVertexBuffer().Map(sizeAll);
        // 3.(Send a list of vertices computed per primitive)
        if (hasNormals)
        {
            var vertexStreamPositionNormalColored = batch.GetVertexBuffer().GetVertexStreamPositionNormalColored();
            foreach (var meshWithData in render)
            {
                var mesh = meshWithData.Geometry;
                // 4.(Transmit formed list of vertices in "Unmapping")
                foreach (var vertex in mesh.Vertices)
                {
                    vertexStreamPositionNormalColored.AddVertex(new VertexPositionNormalColored(vertex, meshWithData.Normal, meshWithData.Color));
                }

                listOfSizes.Add(listOfSizes.Last() + mesh.Vertices.Count);
            }
        }
        else
        {
            var vertexStreamPositionColored = batch.GetVertexBuffer().GetVertexStreamPositionColored();
            foreach (var meshWithData in render)
            {
                var mesh = meshWithData.Geometry;
                // 4.(Transmit formed list of vertices in "Unmapping")
                foreach (var vertex in mesh.Vertices)
                {
                    vertexStreamPositionColored.AddVertex(new VertexPositionColored(vertex, meshWithData.Color));
                }

                listOfSizes.Add(listOfSizes.Last() + mesh.Vertices.Count);
            }
        }

        // The vertex buffer is unmapped before the index buffer is mapped.
        batch.GetVertexBuffer().Unmap();
        var i = 0;

        // Задаем требуемый размер буфера индексов
        var sizeAll2 = batch.GetPrimitiveCount() * IndexTriangle.GetSizeInShortInts();
        batch.SetIndexCount(sizeAll2);
        var sizeAll3 = batch.GetIndexCount();

        // Регистрируем буфер индексов
        batch.SetIndexBuffer(new IndexBuffer(sizeAll3));
        batch.GetIndexBuffer().Map(sizeAll3);

        {
            var indexStreamTriangle = batch.GetIndexBuffer().GetIndexStreamTriangle();
            // Process each mesh
            foreach (var meshWithData in render)
            {
                var mesh = meshWithData.Geometry;

                // With the example above, the second mesh's local index 2 becomes 4 + 2 = 6 in the
                // shared buffer.
                var shift = listOfSizes[i];
                for (var triangleIdx = 0; triangleIdx < mesh.NumTriangles; ++triangleIdx)
                {
                    var triangle = mesh.get_Triangle(triangleIdx);

                    indexStreamTriangle.AddTriangle(
                        new IndexTriangle(
                            shift + (int)triangle.get_Index(0),
                            shift + (int)triangle.get_Index(1),
                            shift + (int)triangle.get_Index(2)
                            ));
                }

                ++i;
            }

            // The index buffer is unmapped before the format and effect are attached.
            batch.GetIndexBuffer().Unmap();

            // Передаем данные о формате данных и визуализации
            batch.SetVertexFormat((new VertexFormat(batch.GetVertexFormatBits())));
            batch.SetEffectInstance((new EffectInstance(batch.GetVertexFormatBits())));
        }
    }

    /// <summary>
    /// Получить вершинный буфер
    /// </summary>
    /// <param name="dataList"></param>
    /// <param name="color"></param>
    public static VertexBuffer CreateVertexBuffer(List<XYZ> dataList, ColorWithTransparency color)
    {
        // One VertexPositionColored per point, measured in floats.
        var size = VertexPositionColored.GetSizeInFloats() * dataList.Count;
        var vertexBuffer = new VertexBuffer(size);
        vertexBuffer.Map(size);
        var vertices = vertexBuffer.GetVertexStreamPositionColored();
        dataList.ForEach(point => vertices.AddVertex(new VertexPositionColored(point, color)));
        vertexBuffer.Unmap();
        return vertexBuffer;
    }

    /// <summary>
    /// Визуализировать список соединений линий (для визуализации линий в 3D Режиме)
    /// </summary>
    /// <param name="dataList"></param>
    /// <param name="color"></param>
    public static void CreateVertexBuffer(List<Curve> dataList, ColorWithTransparency color)
    {
        foreach (var curve in dataList)
        {
            // Each curve becomes its own polyline with separate buffers and its own flush.
            DrawPolyline(curve.Tessellate().ToList(), color);
        }
    }

    /// <summary>
    /// Визуализировать соединение линий
    /// </summary>
    /// <param name="dataList"></param>
    /// <param name="color"></param>
    public static void DrawPolyline(List<XYZ> dataList, ColorWithTransparency color)
    {
        // Fewer than two points cannot form a segment.
        if (dataList.Count < 2)
        {
            return;
        }

        VertexBuffer vertexBuffer = CreateVertexBuffer(dataList, color);

        int lastPointIdx = dataList.Count - 1;
        // N points give N - 1 segments, and each segment takes one IndexLine's worth of shorts.
        int indexCount = lastPointIdx * IndexLine.GetSizeInShortInts();
        // Initialize the index buffer
        IndexBuffer indexBuffer = new IndexBuffer(indexCount);

        indexBuffer.Map(indexCount);
        IndexStreamLine lines = indexBuffer.GetIndexStreamLine();

        // Consecutive points are linked: points 0..3 give lines (0,1), (1,2) and (2,3).
        for (var i = 0; i < lastPointIdx; ++i)
        {
            lines.AddLine(new IndexLine(i, i + 1));
        }

        indexBuffer.Unmap();

        //Set to render colored things.
        var effectInstance = new EffectInstance(VertexFormatBits.PositionColored);
        var vertexFormat = new VertexFormat(VertexFormatBits.PositionColored);

        // The call passes the vertex count, the index count, the LineList type, start index 0 and
        // lastPointIdx primitives.
        DrawContext.FlushBuffer(
            vertexBuffer,
            dataList.Count,
            indexBuffer,
            indexCount,
            vertexFormat,
            effectInstance,
            PrimitiveType.LineList,
            0,
            lastPointIdx);
    }

}
