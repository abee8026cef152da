// Stand-in for the host (Revit API): a set of groups.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class GroupSet
    {
        private readonly List<Group> _items = new List<Group>();

        public bool Insert(Group item)
        {
            if (_items.Contains(item))
                return false;
            _items.Add(item);
            return true;
        }

        public bool IsEmpty => _items.Count == 0;
    }
}
