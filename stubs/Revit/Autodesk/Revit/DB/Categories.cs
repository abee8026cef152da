// Stand-in for the host (Revit API): the categories of a document, one object per built-in category; new subcategories get their graphics styles as elements.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Categories : IEnumerable<Category>
    {
        private readonly Document _document;
        private readonly Dictionary<BuiltInCategory, Category> _categories = new Dictionary<BuiltInCategory, Category>();

        internal Categories(Document document)
        {
            _document = document;
        }

        public IEnumerator<Category> GetEnumerator() =>
            Enum.GetValues(typeof(BuiltInCategory)).Cast<BuiltInCategory>().Where(c => c != BuiltInCategory.INVALID).Select(get_Item).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public Category get_Item(BuiltInCategory category) => _categories.TryGetValue(category, out var found) ? found : _categories[category] = new Category(category);

        [System.Runtime.CompilerServices.IndexerName("ItemByCategory")]
        public Category this[BuiltInCategory category] => get_Item(category);

        /// <summary>The category of that name (null when none has it).</summary>
        public Category get_Item(string name) => this.FirstOrDefault(c => c.Name == name);

        [System.Runtime.CompilerServices.IndexerName("ItemByCategory")]
        public Category this[string name] => get_Item(name);

        public Category NewSubcategory(Category parentCategory, string name)
        {
            var projection = _document.AddElement(new GraphicsStyle { GraphicsStyleType = GraphicsStyleType.Projection, Name = name });
            var cut = _document.AddElement(new GraphicsStyle { GraphicsStyleType = GraphicsStyleType.Cut, Name = name });
            var subcategory = new Category(parentCategory, name, projection, cut);
            projection.GraphicsStyleCategory = subcategory;
            cut.GraphicsStyleCategory = subcategory;
            parentCategory.SubCategories.Add(subcategory);
            return subcategory;
        }
    }
}
