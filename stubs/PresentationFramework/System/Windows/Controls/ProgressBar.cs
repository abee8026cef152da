// Stand-in for WPF's PresentationFramework under Mono: a progress bar (the wall layout's progress window holds three); it keeps its range and value.
namespace System.Windows.Controls
{
    public class ProgressBar : Primitives.RangeBase
    {
    }
}
