using Autodesk.Revit.DB;

namespace ResultingSurfaceIoC; // the surface tool's own global classes, with 177's: other parts hold global classes of the same names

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
