// Stand-in for WPF's PresentationFramework under Mono: a slider (the topography modifier's grid rotation); it keeps its range and value.
namespace System.Windows.Controls
{
    public class Slider : Primitives.RangeBase
    {
    }
}
