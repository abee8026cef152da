/*
 * Packs DirectContext3D vertices and index primitives into a vertex buffer and an index buffer
 * once, at construction, and draws them later. The vertex format and the primitive type are each
 * chosen from the first element of their list, and the buffer sizes, the streams written and the
 * effect all follow from that choice. Each buffer is mapped, filled through the matching stream
 * and unmapped. Draw then flushes both buffers, but only in the render pass that matches the
 * transparency flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.DirectContext3D;
using MeshProcessing.Entities.DirectContextVisualisatorNS;

internal sealed class VisualisationBuffer
{
    private readonly IList<Vertex> _vertices;
    private readonly IList<IndexPrimitive> _primitives;
    private readonly VertexFormat _vertexFormat;
    private readonly EffectInstance _effect;
    private readonly int _vertexCount;
    /// <summary>
    /// Number of short ints the index buffer holds; Draw also passes it to FlushBuffer as the index
    /// count.
    /// </summary>
    private readonly int _bufferSize;
    private VertexBuffer _vertexBuffer;
    private IndexBuffer _indexBuffer;
    private readonly PrimitiveType _primitiveType;
    /// <summary>
    /// Stays -1 when the second constructor returns early on null data, so IsValid is false and
    /// Draw does nothing.
    /// </summary>
    private readonly int _primitiveCount = -1;
    /// <summary>
    /// This parameter determines transparency characteristics of effective.
    /// </summary>
    private readonly bool _isTransparent;
    #region Constructors
    public VisualisationBuffer(IList<Vertex> vertices, IList<IndexPrimitive> primitives)
    {
        _primitiveType = DetectPrimitivesType(primitives);
        _vertices = vertices;
        _primitives = primitives;
        var vertexFormatBits = DetectVerticesVertexFormatBits(vertices);
        _vertexFormat = new VertexFormat(vertexFormatBits);
        _effect = new EffectInstance(vertexFormatBits);
        _vertexCount = vertices.Count;
        _primitiveCount = primitives.Count;
        // For example, 10 triangles at 3 short ints each give an index buffer of 30 short ints.
        _bufferSize = _primitiveCount * GetPrimitiveTypeSize(_primitiveType);
        // This must come last, because filling the buffers reads the type, the counts and the size
        // set above.
        FillBufferByVertices(vertexFormatBits);
    }

    public VisualisationBuffer(VisualisationData visualisationData, bool isTransparent, Color color, double? transparency)
    {
        // With null data every field keeps its default and no buffer is created.
        if (visualisationData == null)
            return;
        _isTransparent = isTransparent;
        var primitives = visualisationData.Primitives;
        var vertices = visualisationData.Vertices;
        _primitiveType = DetectPrimitivesType(primitives);
        _vertices = vertices;
        _primitives = primitives;
        var vertexFormatBits = DetectVerticesVertexFormatBits(vertices);
        _vertexFormat = new VertexFormat(vertexFormatBits);
        _effect = new EffectInstance(vertexFormatBits);
        // Colour and transparency are applied to the effect only when they are supplied; otherwise
        // the effect keeps its defaults.
        if(color != null)
            _effect.SetColor(color);
        if(transparency != null)
            _effect.SetTransparency(transparency.Value);
        _vertexCount = vertices.Count;
        _primitiveCount = primitives.Count;
        _bufferSize = _primitiveCount * GetPrimitiveTypeSize(_primitiveType);
        FillBufferByVertices(vertexFormatBits);
    }
    #endregion

    #region Primitive processing

    private int GetPrimitiveTypeSize(PrimitiveType primitiveType)
    {
        switch (primitiveType)
        {
            case PrimitiveType.TriangleList:
                return IndexTriangle.GetSizeInShortInts();
            case PrimitiveType.LineList:
                return IndexLine.GetSizeInShortInts();
            case PrimitiveType.PointList:
                return IndexPoint.GetSizeInShortInts();
        }
        throw new ArgumentOutOfRangeException(nameof(primitiveType), primitiveType, null);
    }

    /// <summary>
    /// Only the first primitive decides the type, and an empty list gives LineList. Every primitive
    /// must have the first one's type, or the Cast in SetIndicesBufferStreamPrimitives throws
    /// InvalidCastException.
    /// </summary>
    private PrimitiveType DetectPrimitivesType(IList<IndexPrimitive> primitives)
    {
        var firstPrimitive = primitives.FirstOrDefault();
        switch (firstPrimitive)
        {
            case null:
                return PrimitiveType.LineList;
            case IndexLine _:
                return PrimitiveType.LineList;
            case IndexTriangle _:
                return PrimitiveType.TriangleList;
            case IndexPoint _:
                return PrimitiveType.PointList;
        }
        return PrimitiveType.LineList;
    }


    #endregion
    #region Vertex format processing
    /// <summary>
    /// As with primitives, only the first vertex decides the format, and an empty list gives
    /// Position; a vertex of any other type makes the Cast in FillVertexBufferByFormat throw.
    /// </summary>
    private VertexFormatBits DetectVerticesVertexFormatBits(IList<Vertex> vertices)
    {
        var firstVertex = vertices.FirstOrDefault();
        switch (firstVertex)
        {
            case null:
                return VertexFormatBits.Position;
            case VertexPosition _:
                return VertexFormatBits.Position;
            case VertexPositionNormal _:
                return VertexFormatBits.PositionNormal;
            case VertexPositionColored _:
                return VertexFormatBits.PositionColored;
            case VertexPositionNormalColored _:
                return VertexFormatBits.PositionNormalColored;
        }
        return VertexFormatBits.Position;
    }

    private void FillBufferByVertices(VertexFormatBits vertexFormatBits)
    {
        CreateVertexBuffer(vertexFormatBits);
        CreateIndicesBuffer();
    }

    /// <summary>
    /// The buffer has to be mapped before its stream is written and unmapped before it can be
    /// flushed in Draw.
    /// </summary>
    private void CreateIndicesBuffer()
    {
        int indexBufferSize = _bufferSize;
        _indexBuffer = new IndexBuffer(indexBufferSize);
        _indexBuffer.Map(indexBufferSize);
        SetIndicesBufferStreamPrimitives(_indexBuffer);
        _indexBuffer.Unmap();
    }

    private void SetIndicesBufferStreamPrimitives(IndexBuffer indexBuffer)
    {
        switch (_primitiveType)
        {
            case PrimitiveType.LineList:
                indexBuffer.GetIndexStreamLine()
                    .AddLines(_primitives.Cast<IndexLine>().ToList());
                break;
            case PrimitiveType.TriangleList:
                indexBuffer.GetIndexStreamTriangle()
                    .AddTriangles(_primitives.Cast<IndexTriangle>().ToList());
                break;
            case PrimitiveType.PointList:
                indexBuffer.GetIndexStreamPoint()
                    .AddPoints(_primitives.Cast<IndexPoint>().ToList());
                break;
        }
    }

    private void CreateVertexBuffer(VertexFormatBits vertexFormatBits)
    {
        // The size is the number of floats per vertex times the vertex count; for example, 4
        // vertices in a 3-float format need 12 floats.
        int vertexBufferSize = GetVertexFormatSize(vertexFormatBits) * _vertexCount;
        _vertexBuffer = new VertexBuffer(vertexBufferSize);
        _vertexBuffer.Map(vertexBufferSize);
        FillVertexBufferByFormat(vertexFormatBits);
        _vertexBuffer.Unmap();
    }

    private void FillVertexBufferByFormat(VertexFormatBits vertexFormatBits)
    {
        switch (vertexFormatBits)
        {
            case VertexFormatBits.Position:
                _vertexBuffer.GetVertexStreamPosition()
                    .AddVertices(_vertices.Cast<VertexPosition>().ToList());
                break;
            case VertexFormatBits.PositionColored:
                _vertexBuffer.GetVertexStreamPositionColored()
                    .AddVertices(_vertices.Cast<VertexPositionColored>().ToList());
                break;
            case VertexFormatBits.PositionNormal:
                _vertexBuffer.GetVertexStreamPositionNormal()
                    .AddVertices(_vertices.Cast<VertexPositionNormal>().ToList());
                break;
            case VertexFormatBits.PositionNormalColored:
                _vertexBuffer.GetVertexStreamPositionNormalColored()
                    .AddVertices(_vertices.Cast<VertexPositionNormalColored>().ToList());
                break;
        }
    }

    private int GetVertexFormatSize(VertexFormatBits vertexFormatBits)
    {
        switch (vertexFormatBits)
        {
            case VertexFormatBits.Position:
                return VertexPosition.GetSizeInFloats();
            case VertexFormatBits.PositionColored:
                return VertexPositionColored.GetSizeInFloats();
            case VertexFormatBits.PositionNormal:
                return VertexPositionNormal.GetSizeInFloats();
            case VertexFormatBits.PositionNormalColored:
                return VertexPositionNormalColored.GetSizeInFloats();
        }

        // This fallback gives the same result as the Position case.
        return VertexPosition.GetSizeInFloats();
    }
    #endregion

    #region Public
    /// <summary>
    /// A buffer with something to draw.
    /// </summary>
    public bool IsValid => _primitiveCount > 0;

    public void Draw()
    {
        // Nothing is drawn when there are no primitives, which includes the -1 left by the
        // null-data constructor.
        if (_primitiveCount <= 0)
            return;
        // A transparent buffer is flushed only in the transparent pass and an opaque one only
        // outside it, so each buffer is drawn in exactly one kind of pass.
        if (_isTransparent && !DrawContext.IsTransparentPass())
            return;
        if (!_isTransparent && DrawContext.IsTransparentPass())
            return;

        // The index count given here is _bufferSize in short ints, and drawing runs from primitive
        // 0 over _primitiveCount primitives of the detected type.
        DrawContext.FlushBuffer(_vertexBuffer, _vertexCount, _indexBuffer, _bufferSize, _vertexFormat, _effect, _primitiveType, 0, _primitiveCount);
    }
    #endregion
}
