/*
 * Restricts interactive Revit picks to family instances, either by testing the element itself or
 * by resolving a picked reference through the document given at construction.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace DWGR
{
    public class ClSelectInstanceFilter : ISelectionFilter
    {
        private Document doc = null;
        public ClSelectInstanceFilter(Document Docum)
        {
            doc = Docum;
        }
        /// <summary>
        /// Compares the exact runtime type, so classes derived from FamilyInstance are rejected.
        /// </summary>
        public Boolean AllowElement(Element element)
        {
            if (element.GetType() == typeof(FamilyInstance))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Ignores the point and resolves the reference through the stored document before the same
        /// exact-type test.
        /// </summary>
        public Boolean AllowReference(Reference refer, XYZ point)
        {
            if (doc.GetElement(refer.ElementId).GetType() == typeof(FamilyInstance))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
