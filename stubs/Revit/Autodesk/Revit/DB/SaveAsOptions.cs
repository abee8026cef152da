// Stand-in for the host (Revit API): the options of Document.SaveAs.
namespace Autodesk.Revit.DB
{
    public class SaveAsOptions
    {
        public int MaximumBackups { get; set; } = 20;

        public bool OverwriteExistingFile { get; set; }
    }
}
