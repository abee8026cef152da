// Stand-in for the host (Revit API): the base of the arguments of events raised before something happens to a document.
namespace Autodesk.Revit.DB.Events
{
    public class RevitAPIPreDocEventArgs : RevitAPIEventArgs
    {
        public RevitAPIPreDocEventArgs(Autodesk.Revit.DB.Document document)
        {
            Document = document;
        }

        public Autodesk.Revit.DB.Document Document { get; }
    }
}
