// Stand-in for the host (Revit API): the host's colour settings.
namespace Autodesk.Revit.DB
{
    public class ColorOptions
    {
        private static readonly ColorOptions Options = new ColorOptions();

        public static ColorOptions GetColorOptions() => Options;

        public Color SelectionColor { get; set; } = new Color(0, 59, 189);

        public bool SelectionSemitransparent { get; set; } = true;
    }
}
