// HelixToolkit.Wpf.SharpDX stand-in: an element that can be selected.
namespace HelixToolkit.Wpf.SharpDX
{
    public interface ISelectable
    {
        bool IsSelected { get; set; }
    }
}
