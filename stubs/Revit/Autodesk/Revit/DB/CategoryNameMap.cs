// Stand-in for the host (Revit API): the subcategories of a category, by name.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class CategoryNameMap : IEnumerable<Category>
    {
        private readonly List<Category> _categories = new List<Category>();

        internal void Add(Category category) => _categories.Add(category);

        public bool Contains(string key) => _categories.Any(c => c.Name == key);

        public IEnumerator<Category> GetEnumerator() => _categories.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public int Size => _categories.Count;
    }
}
