/*
 * Copies per-view graphic overrides from one element to another in the same document. Copy returns
 * at once when the documents differ. Otherwise it gathers the views that allow overrides and
 * return settings for the source, and applies those settings to the destination in each of them.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.OverridePropertiesCopierNS
{
    internal class OverridePropertiesCopier : IOverridePropertiesCopier
    {
        public void Copy(Element sourceElem, Element destinationElem)
        {
            // Element ids only identify elements within one document, so overrides are not mapped
            // across documents.
            if (!AreDocumentsSame(sourceElem, destinationElem))
                return;

            Document doc = sourceElem.Document;

            foreach (View item in GetViews(doc, sourceElem))
            {
                OverrideGraphicSettings overrideGraphicSettings = item.GetElementOverrides(sourceElem.Id);

                if (overrideGraphicSettings == null) 
                    continue;

                item.SetElementOverrides(destinationElem.Id, overrideGraphicSettings);
            }
        }

        private IList<View> GetViews(Document doc, Element elem)
        {
            // This scans every view in the document, and only views passing both filters are
            // touched by Copy.
            return new FilteredElementCollector(doc)
                .OfClass(typeof(View))
                .Cast<View>()
                .Where(x => x.AreGraphicsOverridesAllowed())
                .Where(x => x.GetElementOverrides(elem.Id) != null)
                .ToList();
        }

        private bool AreDocumentsSame(Element sourceElem, Element destinationElem)
        {
            return sourceElem.Document.Equals(destinationElem.Document);
        }
    }
}
