using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Declared as an interface despite its name; it turns elements into hosted triangle sets.
/// </summary>
internal interface ElementProcessorBase
{
    IList<HostedTriangleSet> Process(Document document, IList<ElementWithContext> elements);
}
