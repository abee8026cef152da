using System.Collections.Generic;
using Autodesk.Revit.DB;

internal interface IElementProcessor
{
    /// <summary>
    /// Prepare is called with the document before IsReady and Process are used.
    /// </summary>
    void Prepare(Document doc);

    bool IsReady();

    bool IsApplicable(Element element);

    ElementId GetTargetId(TargetOption option);

    bool IsExcluded(Element element);

    /// <summary>
    /// Applies data from the source element to the target element, with a list of related element
    /// ids.
    /// </summary>
    void Process(Element source, Element target, IList<ElementId> elementIds);

    /// <summary>
    /// Clears prepared state so the processor can be used again, and HasChanges reports whether
    /// anything was changed.
    /// </summary>
    void Reset(Document doc);

    bool HasChanges();
}
