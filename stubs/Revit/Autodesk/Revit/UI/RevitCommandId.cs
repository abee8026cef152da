// Stand-in for the host (Revit API): the id of a host command; one id per postable command.
using System.Collections.Generic;

namespace Autodesk.Revit.UI
{
    public class RevitCommandId
    {
        private static readonly Dictionary<PostableCommand, RevitCommandId> _ids = new Dictionary<PostableCommand, RevitCommandId>();

        private RevitCommandId(string name)
        {
            Name = name;
        }

        /// <summary>The host command of the name (every command name the callers give is one of the host's).</summary>
        public static RevitCommandId LookupCommandId(string name) => name == null ? null : new RevitCommandId(name);

        public static RevitCommandId LookupPostableCommandId(PostableCommand postableCommand)
        {
            if (!_ids.TryGetValue(postableCommand, out var id))
                _ids[postableCommand] = id = new RevitCommandId("ID_" + postableCommand.ToString().ToUpperInvariant());
            return id;
        }

        public string Name { get; }
    }
}
