// Stand-in for the host (Revit API): the host's drawing context; no renderer here: each flushed buffer is recorded as a draw.
using System.Collections.Generic;

namespace Autodesk.Revit.DB.DirectContext3D
{
    public static class DrawContext
    {
        private static readonly List<DrawCall> RecordedDraws = new List<DrawCall>();

        /// <summary>Stand-in only: the draws flushed so far.</summary>
        public static IList<DrawCall> Draws => RecordedDraws;

        public static void FlushBuffer(VertexBuffer vertexBuffer, int vertexCount, IndexBuffer indexBuffer, int indexCount, VertexFormat vertexFormat, EffectInstance effectInstance, PrimitiveType primitiveType, int start, int primitiveCount)
        {
            RecordedDraws.Add(new DrawCall(vertexBuffer, vertexCount, indexBuffer, indexCount, primitiveType, primitiveCount));
        }

        /// <summary>The camera of the view being drawn.</summary>
        public static Camera GetCamera() => Camera;

        /// <summary>Stand-in only: the camera of the view being drawn (at the origin until set).</summary>
        public static Camera Camera { get; set; } = new Camera();

        /// <summary>Stand-in only: whether the host is drawing its transparent pass.</summary>
        public static bool IsTransparentPass() => TransparentPass;

        /// <summary>Stand-in only: the pass that the host draws.</summary>
        public static bool TransparentPass { get; set; }

        /// <summary>Stand-in only: one recorded draw.</summary>
        public class DrawCall
        {
            internal DrawCall(VertexBuffer vertexBuffer, int vertexCount, IndexBuffer indexBuffer, int indexCount, PrimitiveType primitiveType, int primitiveCount)
            {
                VertexBuffer = vertexBuffer;
                VertexCount = vertexCount;
                IndexBuffer = indexBuffer;
                IndexCount = indexCount;
                PrimitiveType = primitiveType;
                PrimitiveCount = primitiveCount;
            }

            public IndexBuffer IndexBuffer { get; }

            public int IndexCount { get; }

            public int PrimitiveCount { get; }

            public PrimitiveType PrimitiveType { get; }

            public VertexBuffer VertexBuffer { get; }

            public int VertexCount { get; }
        }
    }
}
