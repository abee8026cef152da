// Stand-in for the host (Revit API): the shading of a draw: colour and transparency.
using System;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.DB.DirectContext3D
{
    public class EffectInstance : IDisposable
    {
        public EffectInstance(VertexFormatBits vertexFormatBits)
        {
            VertexFormatBits = vertexFormatBits;
        }

        /// <summary>Stand-in only: the colour set for the draw.</summary>
        public Color Color { get; private set; }

        public void Dispose() { }

        public void SetColor(Color color) => Color = color;

        public void SetTransparency(double transparency) => Transparency = transparency;

        /// <summary>Stand-in only: the transparency set for the draw.</summary>
        public double Transparency { get; private set; }

        public VertexFormatBits VertexFormatBits { get; }
    }
}
