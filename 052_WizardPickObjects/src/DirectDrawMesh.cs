/*
 * Packs a list of vertices and index primitives into Revit DirectContext3D vertex and index
 * buffers once, at construction, and replays them on each Draw call. The vertex format and the
 * primitive type are both read from the first list entry, so every entry must be of that same
 * class or the Cast calls that fill the buffers throw. Construction fills the vertex buffer before
 * the index buffer, and each is mapped, written and unmapped in turn. Draw then only hands both
 * buffers, the format and the effect to DrawContext.FlushBuffer, and only in the render pass the
 * instance was made for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.DirectContext3D;
using Autodesk.Revit.UI;
using WizardPickObjects.DirectContext.Data;

internal sealed class DirectDrawMesh
{
    private VertexBuffer _vertexBuffer;
    /// <summary>
    /// Number of vertices, not floats. The float size of the vertex buffer is computed separately
    /// in MapBufferByFormatBits, and this count is what Draw passes to FlushBuffer.
    /// </summary>
    private readonly int _vertexBufferSize;
    private readonly IList<Vertex> _vertices;
    private readonly VertexFormat _vertexFormat;
    private IndexBuffer _indexBuffer;
    private readonly IList<IndexPrimitive> _primitives;
    /// <summary>
    /// Number of short ints in the index buffer: the primitive count times the short ints that one
    /// primitive of the chosen type takes.
    /// </summary>
    private readonly int _indexBufferSize;
    private readonly EffectInstance _effectInstance;
    /// <summary>
    /// Stays -1 when the second constructor gets null data, which makes Draw return at once.
    /// Otherwise it holds the primitive count, and a count of 0 also skips drawing.
    /// </summary>
    private readonly int _numberOfPrimitives = -1;
    private readonly Autodesk.Revit.DB.DirectContext3D.PrimitiveType _drawPrimitiveType;
    /// <summary>
    /// True draws the mesh only in the transparent pass, false only in the opaque one. The first
    /// constructor leaves it false.
    /// </summary>
    private readonly bool _isTransparencyPass;

    /// <summary>
    /// Uses the effect's default colour and no transparency setting, and draws in the opaque pass
    /// only.
    /// </summary>
    public DirectDrawMesh(
        IList<Vertex> vertices,
        IList<IndexPrimitive> primitives)
    {
        _drawPrimitiveType = GetDrawPrimitiveType(primitives);
        _vertices = vertices;
        _primitives = primitives;

        var vertexType = GetVertexType(vertices);
        _vertexFormat = new VertexFormat(vertexType);

        _effectInstance = new EffectInstance(vertexType);

        _vertexBufferSize = vertices.Count;
        _numberOfPrimitives = primitives.Count;
        // For example, 10 triangles give 10 times IndexTriangle.GetSizeInShortInts() short ints.
        _indexBufferSize = _numberOfPrimitives * GetVertexCountByPrimitiveType(_drawPrimitiveType);

        CreateBuffers(vertexType);
    }

    public DirectDrawMesh(
        VisualisationData data,
        bool isTransparencyPass,
        Color color,
        double? transparency)
    {
        // Null data leaves every buffer unset and _numberOfPrimitives at -1, so Draw returns
        // before any FlushBuffer call could see the unset buffers.
        if (data == null)
            return;
        _isTransparencyPass = isTransparencyPass;

        var primitives = data.Primitives;
        var vertices = data.Vertices;

        _drawPrimitiveType = GetDrawPrimitiveType(primitives);
        _vertices = vertices;
        _primitives = primitives;

        var vertexType = GetVertexType(vertices);
        _vertexFormat = new VertexFormat(vertexType);

        _effectInstance = new EffectInstance(vertexType);

        // Colour and transparency reach the effect only when given; otherwise it keeps its
        // defaults.
        if (color != null)
            _effectInstance.SetColor(color);
        if (transparency != null)
            _effectInstance.SetTransparency(transparency.Value);

        _vertexBufferSize = vertices.Count;
        _numberOfPrimitives = primitives.Count;
        _indexBufferSize = _numberOfPrimitives * GetVertexCountByPrimitiveType(_drawPrimitiveType);

        CreateBuffers(vertexType);
    }

    /// <summary>
    /// Returns how many short ints one primitive of the given type occupies in an index buffer. Any
    /// type other than triangle, line or point list throws.
    /// </summary>
    private int GetVertexCountByPrimitiveType(
        Autodesk.Revit.DB.DirectContext3D.PrimitiveType primitiveType)
    {
        int result;
        switch (primitiveType)
        {
            case Autodesk.Revit.DB.DirectContext3D.PrimitiveType.TriangleList:
                result = IndexTriangle.GetSizeInShortInts();
                break;

            case Autodesk.Revit.DB.DirectContext3D.PrimitiveType.LineList:
                result = IndexLine.GetSizeInShortInts();
                break;

            case Autodesk.Revit.DB.DirectContext3D.PrimitiveType.PointList:
                result = IndexPoint.GetSizeInShortInts();
                break;

            default:
                throw new ArgumentOutOfRangeException(nameof(primitiveType), primitiveType, null);
        }

        return result;
    }

    /// <summary>
    /// Chooses the type from the first entry only. An empty list, or a first entry of any other
    /// IndexPrimitive class, falls back to LineList.
    /// </summary>
    private Autodesk.Revit.DB.DirectContext3D.PrimitiveType GetDrawPrimitiveType(
        IList<IndexPrimitive> primitives)
    {
        var primitive = primitives.FirstOrDefault();
        Autodesk.Revit.DB.DirectContext3D.PrimitiveType result;
        if (primitive is null)
            result = Autodesk.Revit.DB.DirectContext3D.PrimitiveType.LineList;
        else if (primitive is IndexLine)
            result = Autodesk.Revit.DB.DirectContext3D.PrimitiveType.LineList;
        else if (primitive is IndexTriangle)
            result = Autodesk.Revit.DB.DirectContext3D.PrimitiveType.TriangleList;
        else if (!(primitive is IndexPoint))
            result = Autodesk.Revit.DB.DirectContext3D.PrimitiveType.LineList;
        else
            result = Autodesk.Revit.DB.DirectContext3D.PrimitiveType.PointList;
        return result;
    }

    /// <summary>
    /// Chooses the format from the first vertex only. An empty list, or an unknown vertex class,
    /// falls back to Position.
    /// </summary>
    private VertexFormatBits GetVertexType(IList<Vertex> vertices)
    {
        var vertex = vertices.FirstOrDefault();
        VertexFormatBits result;
        if (vertex is null)
            result = VertexFormatBits.Position;
        else if (vertex is VertexPosition)
            result = VertexFormatBits.Position;
        else if (vertex is VertexPositionNormal)
            result = VertexFormatBits.PositionNormal;
        else if (vertex is VertexPositionColored)
            result = VertexFormatBits.PositionColored;
        else if (!(vertex is VertexPositionNormalColored))
            result = VertexFormatBits.Position;
        else
            result = VertexFormatBits.PositionNormalColored;
        return result;
    }

    /// <summary>
    /// Vertex buffer first, then index buffer. Both read fields set earlier in the constructor,
    /// which is why this call comes last there.
    /// </summary>
    private void CreateBuffers(VertexFormatBits vertexType)
    {
        MapBufferByFormatBits(vertexType);
        MapIndexBuffer();
    }

    private void MapIndexBuffer()
    {
        var size = _indexBufferSize;
        _indexBuffer = new IndexBuffer(size);
        // The buffer must be mapped before the stream writes into it and unmapped afterwards, so
        // that FlushBuffer can use it.
        _indexBuffer.Map(size);
        MapPrimitiveTypeToIndexBuffer(_indexBuffer);
        _indexBuffer.Unmap();
    }

    /// <summary>
    /// Writes all primitives through the stream that matches the chosen type. The Cast throws if
    /// any primitive has a different class from the first.
    /// </summary>
    private void MapPrimitiveTypeToIndexBuffer(IndexBuffer indexBuffer)
    {
        switch (_drawPrimitiveType)
        {
            case Autodesk.Revit.DB.DirectContext3D.PrimitiveType.LineList:
                indexBuffer.GetIndexStreamLine().AddLines(
                    _primitives
                        .Cast<IndexLine>()
                        .ToList());
                break;

            case Autodesk.Revit.DB.DirectContext3D.PrimitiveType.TriangleList:
                indexBuffer.GetIndexStreamTriangle().AddTriangles(
                    _primitives
                        .Cast<IndexTriangle>()
                        .ToList());
                break;

            case Autodesk.Revit.DB.DirectContext3D.PrimitiveType.PointList:
                indexBuffer.GetIndexStreamPoint().AddPoints(
                    _primitives
                        .Cast<IndexPoint>()
                        .ToList());
                break;
        }
    }

    private void MapBufferByFormatBits(VertexFormatBits formatBits)
    {
        // Size is in floats: vertex count times floats per vertex. For example, 100 VertexPosition
        // entries need 100 times VertexPosition.GetSizeInFloats().
        var vertexNumber = GetVertexSizeByFormatBits(formatBits) * _vertexBufferSize;
        _vertexBuffer = new VertexBuffer(vertexNumber);
        _vertexBuffer.Map(vertexNumber);
        MapVertexTypeToVertexBuffer(formatBits);
        _vertexBuffer.Unmap();
    }

    private void MapVertexTypeToVertexBuffer(VertexFormatBits formatBits)
    {
        switch (formatBits)
        {
            case VertexFormatBits.Position:
                _vertexBuffer.GetVertexStreamPosition().AddVertices(_vertices
                    .Cast<VertexPosition>()
                    .ToList());
                break;

            case VertexFormatBits.PositionColored:
                _vertexBuffer.GetVertexStreamPositionColored().AddVertices(_vertices
                    .Cast<VertexPositionColored>()
                    .ToList());
                break;

            case VertexFormatBits.PositionNormal:
                _vertexBuffer.GetVertexStreamPositionNormal().AddVertices(_vertices
                    .Cast<VertexPositionNormal>()
                    .ToList());
                break;

            case VertexFormatBits.PositionNormalColored:
                _vertexBuffer.GetVertexStreamPositionNormalColored().AddVertices(
                    _vertices
                        .Cast<VertexPositionNormalColored>()
                        .ToList());
                break;
        }
    }

    /// <summary>
    /// Unknown format bits fall back to the position-only size, matching the fallback in
    /// GetVertexType.
    /// </summary>
    private int GetVertexSizeByFormatBits(VertexFormatBits formatBits)
    {
        int sizeInFloats;
        switch (formatBits)
        {
            case VertexFormatBits.Position:
                sizeInFloats = VertexPosition.GetSizeInFloats();
                break;

            case VertexFormatBits.PositionColored:
                sizeInFloats = VertexPositionColored.GetSizeInFloats();
                break;

            case VertexFormatBits.PositionNormal:
                sizeInFloats = VertexPositionNormal.GetSizeInFloats();
                break;

            case VertexFormatBits.PositionNormalColored:
                sizeInFloats = VertexPositionNormalColored.GetSizeInFloats();
                break;

            default:
                sizeInFloats = VertexPosition.GetSizeInFloats();
                break;
        }

        return sizeInFloats;
    }

    public void Draw()
    {
        // Skips meshes that have no primitives or were built from null data (-1).
        if (_numberOfPrimitives <= 0)
            return;
        // These two checks let a mesh draw only when the current pass matches _isTransparencyPass.
        if (_isTransparencyPass && !DrawContext.IsTransparentPass())
            return;
        if (!_isTransparencyPass && DrawContext.IsTransparentPass())
            return;

        // The trailing 0 and _numberOfPrimitives draw every stored primitive from the start of the
        // buffers.
        DrawContext.FlushBuffer(_vertexBuffer,
            _vertexBufferSize,
            _indexBuffer,
            _indexBufferSize,
            _vertexFormat,
            _effectInstance,
            _drawPrimitiveType,
            0,
            _numberOfPrimitives);
    }
}
