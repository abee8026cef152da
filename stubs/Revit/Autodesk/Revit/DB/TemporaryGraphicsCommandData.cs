// Stand-in for the host (Revit API): what a click on an in-canvas control hands its handler: the document and the control's index.
namespace Autodesk.Revit.DB
{
    public class TemporaryGraphicsCommandData
    {
        public Document Document { get; set; }

        public int Index { get; set; }
    }
}
