// HelixToolkit.Wpf.SharpDX stand-in: the default effects; nothing is compiled, so disposing frees nothing.
namespace HelixToolkit.Wpf.SharpDX
{
    public class DefaultEffectsManager : IEffectsManager
    {
        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}
