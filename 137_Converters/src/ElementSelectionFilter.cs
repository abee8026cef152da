/*
 * Revit pick filter that accepts host elements passing either of two filters from
 * SelectionFilterSource. For references into linked models it checks the linked element against a
 * third filter.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

class ElementSelectionFilter : ISelectionFilter
{
 private readonly ElementFilter elementFilter;
 private readonly Document document;
 private readonly ElementFilter secondaryFilter;
 private readonly ElementFilter linkedFilter;

 public ElementSelectionFilter(Document document, SelectionFilterSource source)
 {
  elementFilter = source.__n13bd37bb7aab031b9605f997();
  secondaryFilter = source.__n880f86a60a71852496cc7073();
  linkedFilter = source.__n68e4e86247cbfd0485bb07ae();
  this.document = document;
 }

 public bool AllowElement(Element element)
 {
  return elementFilter.PassesFilter(element) || secondaryFilter.PassesFilter(element);
 }

 public bool AllowReference(Reference reference, XYZ position)
 {
  // A reference whose element is not a link instance always passes here; the element check is left
  // to AllowElement.
  if (!(document.GetElement(reference) is RevitLinkInstance linkedInstance)) return true;
  // The reference is mapped into the link's document, so the filter sees the linked element rather
  // than the link instance.
  var element = linkedInstance.GetLinkDocument().GetElement(reference.CreateReferenceInLink());
  var allow = linkedFilter.PassesFilter(element);
  return allow;
 }
}
