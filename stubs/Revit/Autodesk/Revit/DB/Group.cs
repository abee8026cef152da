// Stand-in for the host (Revit API): a group of elements, held as an element; its type holds its name.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Group : Element
    {
        internal readonly List<ElementId> MemberIds = new List<ElementId>();

        public ICollection<ElementId> GetMemberIds() => MemberIds.Where(id => Document?.GetElement(id) != null).ToList();

        public GroupType GroupType => Document?.GetElement(GetTypeId()) as GroupType;

        /// <summary>Removes the group from the document and hands back its members, which stay.</summary>
        public ICollection<ElementId> UngroupMembers()
        {
            var members = GetMemberIds();
            MemberIds.Clear();
            Document.Delete(Id);
            return members;
        }
    }
}
