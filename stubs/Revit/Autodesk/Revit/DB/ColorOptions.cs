// Stand-in for the host (Revit API): the host's colour settings (selection and preselection colours).
namespace Autodesk.Revit.DB
{
    public class ColorOptions
    {
        private static readonly ColorOptions Current = new ColorOptions();

        public Color BackgroundColor { get; set; } = new Color(255, 255, 255);

        public static ColorOptions GetColorOptions() => Current;

        public Color PreselectionColor { get; set; } = new Color(0, 59, 186);

        public Color SelectionColor { get; set; } = new Color(0, 59, 186);

        public bool SelectionSemitransparent { get; set; } = true;
    }
}
