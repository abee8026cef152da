using System.Collections.Generic;
using Autodesk.Revit.DB;

/// <summary>
/// Declared as an interface despite its name; it turns elements into hosted triangle sets.
/// </summary>
internal interface ElementProcessorBase
{
    IList<HostedTriangleSet> Process(Document document, IList<ElementWithContext> elements);
}
