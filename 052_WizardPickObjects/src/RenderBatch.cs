using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.DirectContext3D;

/// <summary>
/// The meshes drawn in one pass of the direct-context server, with the buffers built from them.
/// </summary>
internal sealed class RenderBatch
{
    private readonly DisplayStyle displayStyle;
    private readonly List<ColoredMesh> geometries = new List<ColoredMesh>();
    private EffectInstance effectInstance;
    private IndexBuffer indexBuffer;
    private int indexCount;
    private int primitiveCount;
    private VertexBuffer vertexBuffer;
    private int vertexCount;
    private VertexFormat vertexFormat;
    private VertexFormatBits vertexFormatBits;

    public RenderBatch(DisplayStyle displayStyle)
    {
        this.displayStyle = displayStyle;
    }

    public EffectInstance GetEffectInstance() => effectInstance;
    public List<ColoredMesh> GetGeometries() => geometries;
    public IndexBuffer GetIndexBuffer() => indexBuffer;
    public int GetIndexCount() => indexCount;
    public int GetPrimitiveCount() => primitiveCount;
    public VertexBuffer GetVertexBuffer() => vertexBuffer;
    public int GetVertexCount() => vertexCount;
    public VertexFormat GetVertexFormat() => vertexFormat;
    public VertexFormatBits GetVertexFormatBits() => vertexFormatBits;
    public void SetEffectInstance(EffectInstance value) => effectInstance = value;
    public void SetIndexBuffer(IndexBuffer value) => indexBuffer = value;
    public void SetIndexCount(int value) => indexCount = value;
    public void SetPrimitiveCount(int value) => primitiveCount = value;
    public void SetVertexBuffer(VertexBuffer value) => vertexBuffer = value;
    public void SetVertexCount(int value) => vertexCount = value;
    public void SetVertexFormat(VertexFormat value) => vertexFormat = value;
    public void SetVertexFormatBits(VertexFormatBits value) => vertexFormatBits = value;
}
