// Stand-in for the host (Revit API): a category of elements.
using System;

namespace Autodesk.Revit.DB
{
    public class Category
    {
        public Category(BuiltInCategory builtInCategory)
        {
            BuiltInCategory = builtInCategory;
            Id = new ElementId(builtInCategory);
            Name = builtInCategory.ToString().Replace("OST_", string.Empty);
        }

        public BuiltInCategory BuiltInCategory { get; }

        public CategoryType CategoryType => BuiltInCategory.ToString().Contains("Tags") || BuiltInCategory.ToString().Contains("Dimensions") ? CategoryType.Annotation : CategoryType.Model;

        public static Category GetCategory(Document document, BuiltInCategory categoryId) => new Category(categoryId);

        public static Category GetCategory(Document document, ElementId categoryId) =>
            Enum.IsDefined(typeof(BuiltInCategory), (int)categoryId.Value) ? new Category((BuiltInCategory)(int)categoryId.Value) : null;

        public ElementId Id { get; }

        public string Name { get; set; }
    }
}
