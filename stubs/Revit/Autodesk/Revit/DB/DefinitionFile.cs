// Stand-in for the host (Revit API): a shared parameter file; its groups and text parameters are read from the file when it is first opened, then kept in memory for the session.
using System.Collections.Generic;
using System.Linq;
namespace Autodesk.Revit.DB
{
    public class DefinitionFile
    {
        private static readonly Dictionary<string, DefinitionFile> _open = new Dictionary<string, DefinitionFile>();
        private DefinitionFile(string filename)
        {
            Filename = filename;
            // The file's GROUP lines (id, name) and PARAM lines (GUID, name, data type, category, group id, ...), tab-separated.
            var rows = System.IO.File.Exists(filename) ? System.IO.File.ReadAllLines(filename).Select(l => l.Split('\t')).ToList() : new List<string[]>();
            var groups = rows.Where(r => r[0] == "GROUP").Select(r => r.Where(f => f.Length > 0).ToArray()).Where(r => r.Length > 2)
                .ToDictionary(r => r[1], r => Groups.Create(r[2]));
            foreach (var r in rows.Where(r => r[0] == "PARAM" && r.Length > 5 && groups.ContainsKey(r[5])))
                groups[r[5]].Definitions.Create(new ExternalDefinitionCreationOptions(r[2], r[3] == "TEXT" ? SpecTypeId.String.Text : new ForgeTypeId()) { GUID = new System.Guid(r[1]) });
        }
        public string Filename { get; }
        public DefinitionGroups Groups { get; } = new DefinitionGroups();
        internal static DefinitionFile Open(string filename)
        {
            lock (_open)
                return _open.TryGetValue(filename, out var file) ? file : _open[filename] = new DefinitionFile(filename);
        }
    }
}
