using Autodesk.Revit.DB;

/// <summary>
/// Immutable pair of an element and its owner. Either may be null, because the constructor does not
/// check.
/// </summary>
internal sealed class ElementReference
{
   private readonly Element element;
   private readonly ElementOwner owner;

   public ElementReference(Element element, ElementOwner owner)
   {
      this.element = element;
      this.owner = owner;
   }

   public Element GetElement()
   {
      return element;
   }

   public ElementOwner GetOwner()
   {
      return owner;
   }
}
