/*
 * Carries the element a selection filter reported, plus whether it passed that filter, as
 * read-only event data fixed at construction.
 */
namespace ML2.NewPickObjectAndOptionsBar.MLSelection
{
    using System;
    using System.Diagnostics;
    using Autodesk.Revit.DB;

    public class ElementSelectionEvent : EventArgs
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly Element element;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly bool isFilterPassed;
        
        public ElementSelectionEvent(Element element, bool isFilterPassed)
        {
            this.element = element;
            this.isFilterPassed = isFilterPassed;
        }

        public Element Element => this.element;

        public bool IsFilterPassed => this.isFilterPassed;
    }
}
