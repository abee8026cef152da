/*
 * Holds one element and whether it passed a selection filter, as event data. Both values are set
 * once in the constructor and can only be read afterwards.
 */
using System;

using Autodesk.Revit.DB;

namespace ML.NewPickObjectAndOptionsBar.MLSelection
{
    public class ElementSelectionEvent : EventArgs
    {
        private readonly Element mElement;
        private readonly bool mIsFilterPassed;

        public ElementSelectionEvent( Element element, bool isFilterPassed )
        {
            mElement = element;
            mIsFilterPassed = isFilterPassed;
        }

        public Element Element
        {
            get { return mElement; }
        }

        public bool IsFilterPassed
        {
            get { return mIsFilterPassed; }
        }
    }
}
