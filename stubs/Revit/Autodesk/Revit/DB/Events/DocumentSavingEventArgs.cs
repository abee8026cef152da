// Stand-in for the host (Revit API): tells that a document is about to be saved.
namespace Autodesk.Revit.DB.Events
{
    public class DocumentSavingEventArgs : RevitAPIPreDocEventArgs
    {
        public DocumentSavingEventArgs(Autodesk.Revit.DB.Document document) : base(document)
        {
        }
    }
}
