// Stand-in for the host (Revit API): the type of a group, held as an element.
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class GroupType : ElementType
    {
        /// <summary>The groups of this type that its document holds.</summary>
        public GroupSet Groups
        {
            get
            {
                var groups = new GroupSet();
                foreach (var group in Document.Elements.OfType<Group>().Where(g => g.GetTypeId() == Id))
                    groups.Insert(group);
                return groups;
            }
        }
    }
}
