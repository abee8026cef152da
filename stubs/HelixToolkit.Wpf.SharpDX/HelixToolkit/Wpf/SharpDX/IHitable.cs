// HelixToolkit.Wpf.SharpDX stand-in: an element that hit tests can meet.
namespace HelixToolkit.Wpf.SharpDX
{
    public interface IHitable
    {
    }
}
