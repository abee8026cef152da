// Stand-in for the host (Revit API): a colour with its transparency.
namespace Autodesk.Revit.DB
{
    public class ColorWithTransparency
    {
        public ColorWithTransparency(uint red, uint green, uint blue, uint transparency)
        {
            Red = red;
            Green = green;
            Blue = blue;
            Transparency = transparency;
        }

        public uint Blue { get; }

        public uint Green { get; }

        public uint Red { get; }

        public uint Transparency { get; }
    }
}
