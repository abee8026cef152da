// Stand-in for the host (Revit API): an in-canvas control: its image and where it is shown.
namespace Autodesk.Revit.DB
{
    public class InCanvasControlData
    {
        public InCanvasControlData(string imagePath, XYZ position)
        {
            ImagePath = imagePath;
            Position = position;
        }

        public string ImagePath { get; set; }

        public XYZ Position { get; set; }
    }
}
