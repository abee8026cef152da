// Stand-in for the host (Revit API): the options of a copy between documents.
namespace Autodesk.Revit.DB
{
    public class CopyPasteOptions
    {
        private IDuplicateTypeNamesHandler _duplicateTypeNamesHandler;

        public IDuplicateTypeNamesHandler GetDuplicateTypeNamesHandler() => _duplicateTypeNamesHandler;

        public void SetDuplicateTypeNamesHandler(IDuplicateTypeNamesHandler handler) => _duplicateTypeNamesHandler = handler;
    }
}
