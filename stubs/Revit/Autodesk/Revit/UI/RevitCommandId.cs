// Stand-in for the host (Revit API): the id of a host command; one id per postable command.
using System.Collections.Generic;

namespace Autodesk.Revit.UI
{
    public class RevitCommandId
    {
        private static readonly Dictionary<PostableCommand, RevitCommandId> _ids = new Dictionary<PostableCommand, RevitCommandId>();

        private RevitCommandId(PostableCommand command)
        {
            Name = "ID_" + command.ToString().ToUpperInvariant();
        }

        public static RevitCommandId LookupPostableCommandId(PostableCommand postableCommand)
        {
            if (!_ids.TryGetValue(postableCommand, out var id))
                _ids[postableCommand] = id = new RevitCommandId(postableCommand);
            return id;
        }

        public string Name { get; }
    }
}
