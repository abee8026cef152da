// Stand-in for the host (Revit API): a type of elements (a family type, a wall type, ...).
namespace Autodesk.Revit.DB
{
    public class ElementType : Element
    {
        /// <summary>Stand-in only: copies what a subclass holds into a duplicate.</summary>
        protected virtual void CopyTo(ElementType copy) { }

        /// <summary>Copies the type under a new name into its document.</summary>
        public virtual ElementType Duplicate(string name)
        {
            var copy = (ElementType)System.Activator.CreateInstance(GetType());
            copy.Name = name;
            copy.Category = Category;
            copy.FamilyName = FamilyName;
            CopyTo(copy);
            return Document.AddElement(copy);
        }

        public string FamilyName { get; set; } = string.Empty;

        /// <summary>The types of the same kind and family as this one, itself included.</summary>
        public System.Collections.Generic.ICollection<ElementId> GetSimilarTypes() =>
            System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(System.Linq.Enumerable.Where(Document.Elements, e => e is ElementType t && t.GetType() == GetType() && SameFamily(t)), e => e.Id));

        /// <summary>Stand-in only: whether the other type is of this type's family.</summary>
        protected virtual bool SameFamily(ElementType other) => other.FamilyName == FamilyName;

        /// <summary>The host renders previews; this stand-in renders none, so a type has no preview image.</summary>
        public System.Drawing.Bitmap GetPreviewImage(System.Drawing.Size size) => null;
    }
}
