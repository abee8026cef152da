// Stand-in for WPF's PresentationCore under Mono: the rectangle geometry that the preview's viewport fitter (153's
// ViewportFitter) holds in a field, empty, so that the fitter's class loads.
namespace System.Windows.Media
{
    public class RectangleGeometry
    {
    }
}
