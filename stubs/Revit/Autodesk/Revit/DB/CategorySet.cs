// Stand-in for the host (Revit API): a set of categories.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
namespace Autodesk.Revit.DB
{
    public class CategorySet : IEnumerable<Category>
    {
        private readonly List<Category> _items = new List<Category>();
        public bool Contains(Category category) => _items.Any(c => c.Id == category.Id);
        public IEnumerator<Category> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public bool Insert(Category category)
        {
            if (category == null || Contains(category))
                return false;
            _items.Add(category);
            return true;
        }

        public int Size => _items.Count;
    }
}
