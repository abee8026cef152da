// Stand-in for WPF's PresentationFramework under Mono: a control that shows a value between a minimum and a maximum; it keeps them.
namespace System.Windows.Controls.Primitives
{
    public class RangeBase : Control
    {
        public double Maximum { get; set; } = 1;

        public double Minimum { get; set; }

        public double Value { get; set; }
    }
}
