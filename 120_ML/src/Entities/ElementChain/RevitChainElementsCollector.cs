/*
 * Collects every element linked to a starting element through chains of joins at the ends of
 * location curves, using a depth-first walk with an explicit stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace ML.Entities.ElementChain
{
    public class RevitChainElementsCollector : IChainElementsCollector {
        public RevitChainElementsCollector()
        {
        }
        
        /// <summary>
        /// Both curve ends, 0 and 1, are followed; elements without a LocationCurve are included
        /// but not expanded. The HashSet absorbs an element pushed twice before it is popped.
        /// Example: A joined to B and B joined to C gives A, B and C.
        /// </summary>
        public IEnumerable<ElementId> FindChainedElements(Element startElement) {
            var isFound = new HashSet<ElementId>();
            var stack = new Stack<Element>();
            
            stack.Push(startElement);
            
            while (stack.Count > 0)
            {
                var current = stack.Pop();

                isFound.Add(current.Id);
                
                var currentLocationCurve = current.Location as LocationCurve;
                
                if (currentLocationCurve == null)
                    continue;
                
                var endElements = Enumerable.Range(0, 2)
                    .SelectMany(x => currentLocationCurve.get_ElementsAtJoin(x).Cast<Element>())
                    .Where(x => isFound.Contains(x.Id) == false);
                
                foreach (var element in endElements)
                    stack.Push(element);
            }

            return isFound;
        }
    }
}
