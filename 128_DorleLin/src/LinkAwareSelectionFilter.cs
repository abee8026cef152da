/*
 * Wraps another selection filter so that a pick inside a linked model is judged by the wrapped
 * filter against the linked element rather than the link instance. AllowElement stores the host
 * and target documents, and AllowReference reads them, so it depends on an earlier AllowElement
 * call.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

#nullable disable
internal sealed class LinkAwareSelectionFilter : ISelectionFilter
{
  private ISelectionFilter innerFilter;
  private Document targetDocument;
  private Document hostDocument;

  public LinkAwareSelectionFilter(ISelectionFilter innerFilter) => this.innerFilter = innerFilter;

  public bool AllowElement(Autodesk.Revit.DB.Element element)
  {
    this.hostDocument = element.Document;
    if (!(element is RevitLinkInstance revitLinkInstance))
    {
      bool flag = this.innerFilter.AllowElement(element);
      this.targetDocument = element.Document;
      return flag;
    }
    this.targetDocument = revitLinkInstance.GetLinkDocument();
    return true;
  }

  public bool AllowReference(Reference reference, XYZ position)
  {
    // Anything that is not a link instance was already judged in AllowElement, so it passes here.
    if (!(this.hostDocument.GetElement(reference) is RevitLinkInstance))
      return true;
    Autodesk.Revit.DB.Element element = this.targetDocument.GetElement(reference.LinkedElementId);
    return this.innerFilter.AllowElement(element);
  }
}
