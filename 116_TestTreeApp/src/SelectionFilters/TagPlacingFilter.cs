/*
 * Makes a pick session drag a tag. Each time Revit asks whether the hovered element may be picked,
 * the filter turns the cursor position into a model point and moves the tag head there in its own
 * committed transaction. Elements are always refused, so the pick goes on while the tag follows
 * the cursor.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using TestTreeApp.PressKeyNS;

namespace TestTreeApp.SelectionFilters
{
    public class TagPlacingFilter : ISelectionFilter
    {
        private UIDocument uidoc = null;
        private Document doc = null;
        private ElementId id = null;
        private System.Drawing.Point initialMousePosition = System.Drawing.Point.Empty;
        public TagPlacingFilter(UIDocument uidoc, ElementId elementId)
        {
            this.uidoc = uidoc;
            doc = uidoc.Document;
            id = elementId;
        }

        bool ISelectionFilter.AllowElement(Element element)
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            try
            {
                var point = System.Windows.Forms.Cursor.Position;
                var pPoint = WindowCoordinateTransformer.FromScreenToRevit(uidoc, point);
                if (pPoint is object)
                {
                    var ee = doc.GetElement(id);
                    // If the id is not an independent tag, the cast gives null and the assignment
                    // throws; the catch then just refuses the element, as it does for any other
                    // exception.
                    var iTag = ee as IndependentTag;
                    using (var t = new Transaction(doc))
                    {
                        t.Start("TagMove");
                        iTag.TagHeadPosition = pPoint;
                        t.Commit();
                    }
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }                
        }

        bool ISelectionFilter.AllowReference(Reference reference, XYZ position)
        {
            // References are always accepted.
            return true;
        }
    }
}
