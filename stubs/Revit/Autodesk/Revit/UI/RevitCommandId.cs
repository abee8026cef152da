// Stand-in for the host (Revit API): the id of a host command; one id per postable command.
using System.Collections.Generic;

namespace Autodesk.Revit.UI
{
    public class RevitCommandId
    {
        private static readonly Dictionary<PostableCommand, RevitCommandId> _ids = new Dictionary<PostableCommand, RevitCommandId>();

        private static readonly Dictionary<string, RevitCommandId> _named = new Dictionary<string, RevitCommandId>();

        private RevitCommandId(string name)
        {
            Name = name;
        }

        /// <summary>The id of a command by its name (an add-in's command: "CustomCtrl_%...").</summary>
        public static RevitCommandId LookupCommandId(string name)
        {
            if (!_named.TryGetValue(name, out var id))
                _named[name] = id = new RevitCommandId(name);
            return id;
        }

        public static RevitCommandId LookupPostableCommandId(PostableCommand postableCommand)
        {
            if (!_ids.TryGetValue(postableCommand, out var id))
                _ids[postableCommand] = id = new RevitCommandId("ID_" + postableCommand.ToString().ToUpperInvariant());
            return id;
        }

        public string Name { get; }
    }
}
