// Stand-in for the host (Revit API): a group of elements, held as an element, with its group type.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Group : Element
    {
        internal List<ElementId> MemberIds { get; } = new List<ElementId>();

        /// <summary>The ids of the group's members.</summary>
        public IList<ElementId> GetMemberIds() => MemberIds.ToList();

        public GroupType GroupType => Document.GetElement(GetTypeId()) as GroupType;

        /// <summary>Ungroups: the members stay in the document, the group is deleted; returns the members.</summary>
        public ICollection<ElementId> UngroupMembers()
        {
            var members = MemberIds.ToList();
            Document.Delete(Id);
            return members;
        }
    }
}
