using System.Collections.Generic;
using AlignmentCreator.DirectContext.Data;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.DirectContext3D;

namespace AlignmentCreator.DirectContext
{
    /// <summary>
    /// What one rendering pass draws (meshes or edge polylines, with their vertex and primitive
    /// counts) and the buffers DrawingServerProcessing builds from them.
    /// </summary>
    public class RenderingPassBufferStorage
    {
        public DisplayStyle DisplayStyle { get; set; }
        public List<MeshInfo> Meshes { get; set; } = new List<MeshInfo>();
        public List<IList<XYZ>> Edges { get; set; } = new List<IList<XYZ>>();
        public int PrimitiveCount { get; set; }
        public int VertexBufferCount { get; set; }
        public int IndexBufferCount { get; set; }
        public VertexBuffer VertexBuffer { get; set; }
        public IndexBuffer IndexBuffer { get; set; }
        public VertexFormatBits FormatBits { get; set; }
        public VertexFormat VertexFormat { get; set; }
        public EffectInstance EffectInstance { get; set; }

        public RenderingPassBufferStorage(DisplayStyle displayStyle)
        {
            DisplayStyle = displayStyle;
        }
    }
}
