// Stand-in for WPF's PresentationFramework under Mono: the margin around an element (nothing is laid out here, so its sides are not kept).
namespace System.Windows
{
    public struct Thickness
    {
        public Thickness(double left, double top, double right, double bottom)
        {
        }
    }
}
