using System.IO;
using Autodesk.Revit.DB;

namespace WalEditorAdvanced.Common
{
    /// <summary>
    /// Path of a family template shipped beside the add-in, one folder per host version.
    /// </summary>
    internal static class VersionPathMaker
    {
        public static string Make(Document doc, string templateName) =>
            Path.Combine(Path.GetDirectoryName(typeof(VersionPathMaker).Assembly.Location),
                doc.Application.VersionNumber, Path.ChangeExtension(templateName, ".rft"));
    }
}
