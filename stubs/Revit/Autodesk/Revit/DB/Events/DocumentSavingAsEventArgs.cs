// Stand-in for the host (Revit API): tells that a document is about to be saved under another name.
namespace Autodesk.Revit.DB.Events
{
    public class DocumentSavingAsEventArgs : RevitAPIPreDocEventArgs
    {
        public DocumentSavingAsEventArgs(Autodesk.Revit.DB.Document document, string pathName) : base(document)
        {
            PathName = pathName;
        }

        public string PathName { get; }
    }
}
