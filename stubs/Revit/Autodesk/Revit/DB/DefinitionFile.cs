// Stand-in for the host (Revit API): a shared parameter file; the stand-in keeps each file's groups in memory for the session.
using System.Collections.Generic;
namespace Autodesk.Revit.DB
{
    public class DefinitionFile
    {
        private static readonly Dictionary<string, DefinitionFile> _open = new Dictionary<string, DefinitionFile>();
        private DefinitionFile(string filename)
        {
            Filename = filename;
        }
        public string Filename { get; }
        public DefinitionGroups Groups { get; } = new DefinitionGroups();
        internal static DefinitionFile Open(string filename) => _open.TryGetValue(filename, out var file) ? file : _open[filename] = new DefinitionFile(filename);
    }
}
