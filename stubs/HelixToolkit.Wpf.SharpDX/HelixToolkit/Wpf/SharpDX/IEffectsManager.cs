// HelixToolkit.Wpf.SharpDX stand-in: the renderer's effects (shaders) that a viewport draws with.
using System;

namespace HelixToolkit.Wpf.SharpDX
{
    public interface IEffectsManager : IDisposable
    {
    }
}
