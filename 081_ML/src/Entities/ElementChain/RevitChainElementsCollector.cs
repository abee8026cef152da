/*
 * Collects the ids of elements connected to a start element by walking outward depth-first with an
 * explicit stack: each popped element's id joins the result set, and elements with a LocationCurve
 * are expanded through GetConnectElements at both curve ends.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace ML.Entities.ElementChain;

/// <summary>
/// Поиск цепочки элементов.
/// </summary>
public partial class RevitChainElementsCollector : IChainElementsCollector
{
    /// <inheritdoc/>
    public IEnumerable<ElementId> FindChainedElements(Element startElement)
    {
        var set = new HashSet<ElementId>();
        var stack = new Stack<Element>();

        stack.Push(startElement);
        while (stack.Count > 0)
        {
            var element = stack.Pop();
            set.Add(element.Id);

            var curve = element.Location as LocationCurve;
            if (curve == null)
            {
                continue;
            }

            // Indices 0 and 1 stand for the two ends; ids already in the set are skipped, and
            // because the set only grows, the walk ends.
            var elements = Enumerable.Range(0, 2)
                .SelectMany(e => GetConnectElements(curve, e))
                .Where(e => !set.Contains(e.Id));

            foreach (var newElement in elements)
            {
                stack.Push(newElement);
            }
        }

        return set;
    }
}
