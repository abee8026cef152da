// Stand-in for the host (Revit API): a split button; it records the push buttons added to its list.
namespace Autodesk.Revit.UI
{
    public class SplitButton : PulldownButton
    {
        public SplitButton(SplitButtonData data) : base(data)
        {
        }

        public PushButton CurrentButton { get; set; }

        public bool IsSynchronizedWithCurrentItem { get; set; } = true;
    }
}
