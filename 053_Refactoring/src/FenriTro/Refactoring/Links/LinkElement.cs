/*
 * Carries a single element id.
 */
using Autodesk.Revit.DB;

namespace FenriTro.Refactoring.Links
{
    public class LinkElement
    {
        public ElementId ElementId { get; set; }
    }
}
