/*
 * Recreates the openings that depend on a source element onto a destination element. It collects
 * the source's dependent Opening elements and builds a new opening on the destination from each
 * one's boundary curves, and an exception on one opening does not stop the rest.
 */
using System.Linq;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.OpeningCopierNS
{
    internal class OpeningCopier : IOpeningCopier
    {
        public void Copy(Element sourceElement, Element destinationElement)
        {
            foreach (var opening in sourceElement.GetDependentElements(new ElementClassFilter(typeof(Opening)))
                .Select(s => sourceElement.Document.GetElement(s))
                .Cast<Opening>().ToList())
            {
                try
                {
                    RecreateOpening(destinationElement, opening);
                }
                catch
                {
                }
            }
        }

        private void RecreateOpening(Element element, Opening opening)
        {
            // The true argument asks Revit for an opening cut perpendicular to the host face.
            element.Document.Create.NewOpening(element, opening.BoundaryCurves, true);
        }
    }
}
