// Stand-in for the host (Revit API): the sketch of a sketch-based element, holding its sketch lines.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Sketch : Element
    {
        private readonly List<ElementId> _elements = new List<ElementId>();

        /// <summary>Stand-in only: puts an element (a sketch line) into the sketch, as the host does when the sketch is edited.</summary>
        public void AddSketchElement(ElementId elementId) => _elements.Add(elementId);

        public IList<ElementId> GetAllElements() => _elements.ToList();

        public ElementId OwnerId { get; set; } = ElementId.InvalidElementId;
    }
}
