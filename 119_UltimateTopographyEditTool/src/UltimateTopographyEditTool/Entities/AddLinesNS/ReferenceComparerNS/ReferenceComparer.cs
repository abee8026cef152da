/*
 * Decides whether two Revit references point at the same thing. Compare first requires matching
 * element and linked element ids. When both references resolve to import instances, or both to
 * links whose linked element is an import instance, matching ids are not enough and the stable
 * representation strings must also be equal. The active document is fetched at the start of every
 * Compare and kept in a field that the private helpers read, so those helpers only work after
 * Compare has set it.
 */
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common;


namespace UltimateTopographyEditTool.Entities.AddLinesNS.ReferenceComparerNS
{
    public class ReferenceComparer : IReferenceComparer
    {
        private Document document;


        public ReferenceComparer()
        {
        }


        public bool Compare(Reference reference1, Reference reference2)
        {
            // Refreshed on each call, so the comparison follows whichever document is active at
            // that moment.
            document = ServiceContainer.GetActiveUIDocument().Document;

            if (reference1 is null || reference2 is null)
            {
                return false;
            }

            if (!HaveSameIds(reference1, reference2))
            {
                return false;
            }

            // Plain elements pass on ids alone; only the import case reaches the string
            // comparison.
            return AreBothImportsOrLinks(reference1, reference2) == false || ReferenceEquals(reference1, reference2);
        }


        private bool ReferenceEquals(Reference a, Reference b)
        {
            return a.ConvertToStableRepresentation(document)
                .Equals(b.ConvertToStableRepresentation(document));
        }


        private bool HaveSameIds(Reference a, Reference b)
        {
            return a.ElementId.Equals(b.ElementId) &&
                   a.LinkedElementId.Equals(b.LinkedElementId);
        }


        private bool AreBothImportsOrLinks(Reference a, Reference b)
        {
            Element elemA = document.GetElement(a);
            Element elemB = document.GetElement(b);
            if (elemA is ImportInstance && elemB is ImportInstance)
            {
                return true;
            }

            // Reached only when the two references are not both host-document import instances.
            return RevitLink(a) && RevitLink(b);
        }


        /// <summary>
        /// True only for a link whose linked element is itself an import instance; an unloaded
        /// link, whose GetLinkDocument returns null, gives false.
        /// </summary>
        private bool RevitLink(Reference reference)
        {
            if (document.GetElement(reference) is RevitLinkInstance)
            {
                RevitLinkInstance rl =
                    document.GetElement(reference) as RevitLinkInstance;
                Element elem = rl.GetLinkDocument()?.
                    GetElement(reference.LinkedElementId);
                return elem is ImportInstance;
            }
            return false;
        }
    }
}
