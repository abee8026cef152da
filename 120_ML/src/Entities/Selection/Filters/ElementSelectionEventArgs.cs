/*
 * Carries an element taken from a selection check, together with whether that element passed the
 * check.
 */
using System;
using Autodesk.Revit.DB;

namespace ML.Entities.Selection.Filters
{
    public class ElementSelectionEventArgs : EventArgs
    {
        public ElementSelectionEventArgs(Element element, bool isFilterPassed)
        {
            Element = element;
            IsFilterPassed = isFilterPassed;
        }

        public Element Element { get; }

        public bool IsFilterPassed { get; }
    }
}
