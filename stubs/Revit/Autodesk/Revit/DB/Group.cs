// Stand-in for the host (Revit API): a group of elements, held as an element, of a group type (whose name it bears).
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Group : Element
    {
        public ICollection<ElementId> GetMemberIds() => MemberIds.ToList();

        public GroupType GroupType => Document?.GetElement(GetTypeId()) as GroupType;

        /// <summary>Stand-in only: the elements of the group.</summary>
        internal List<ElementId> MemberIds { get; } = new List<ElementId>();

        public override string Name
        {
            get => GroupType?.Name ?? base.Name;
            set => base.Name = value;
        }

        /// <summary>The members stay in the document, no longer grouped; returns their ids.</summary>
        public ICollection<ElementId> UngroupMembers()
        {
            var ids = MemberIds.ToList();
            MemberIds.Clear();
            return ids;
        }
    }
}
