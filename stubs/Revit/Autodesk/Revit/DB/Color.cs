// Stand-in for the host (Revit API): an RGB colour.
namespace Autodesk.Revit.DB
{
    public class Color
    {
        public Color(byte red, byte green, byte blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
        }

        public byte Blue { get; set; }

        public byte Green { get; set; }

        public static Color InvalidColorValue => new Color(0, 0, 0) { IsValid = false };

        public bool IsValid { get; private set; } = true;

        public byte Red { get; set; }
    }
}
