/*
 * Checks that every phase of each loaded linked document is covered by a phase mapping whose two
 * phases share a sequence number. A link is skipped if its instance or type cannot be found or its
 * document is not loaded. An empty list returns true.
 */
namespace FenriTro.Refactoring.Links
{
    using System.Collections.Generic;
    using Autodesk.Revit.DB;

    public static class LinksBL
    {
        public static bool CheckLinksPhaseMapping(Document doc, List<ElementsInLink> links)
        {
            foreach (ElementsInLink linkStorage in links)
            {
                RevitLinkInstance linkInstance = doc.GetElement(linkStorage.LinkId) as RevitLinkInstance;
                RevitLinkType revitLinkType = doc.GetElement(linkStorage.LinkTypeId) as RevitLinkType;
                
                if (revitLinkType == null || linkInstance == null) { continue; }
                    
                // Both the type and the instance are null-checked above, so a stored LinkId that
                // is not a link instance is skipped.
                Document linkedDoc = linkInstance.GetLinkDocument();
                if (linkedDoc == null) { continue; }

                PhaseArray linkPhases = linkedDoc.Phases;
                // Every linked phase must find a match, so a single unmatched phase ends the whole
                // check with false.
                foreach (Phase linkedDocPhase in linkPhases)
                {
                    bool isPhaseMatched = false;

                    // Entries whose key does not resolve to a Phase in the host document, or whose
                    // value does not resolve to one in the linked document, are ignored.
                    foreach (KeyValuePair<ElementId, ElementId> phasePair in linkStorage.PhaseMapping)
                    {
                        Phase phaseFromMainDocument = doc.GetElement(phasePair.Key) as Phase;
                        if (phaseFromMainDocument == null)
                            continue;

                        Phase phaseInLinkedDocument = linkedDoc.GetElement(phasePair.Value) as Phase;
                        if (phaseInLinkedDocument == null)
                            continue;

                        // The mapped phase is matched to the current linked phase by name, using a
                        // case-sensitive ordinal comparison, and then by PHASE_SEQUENCE_NUMBER.
                        if (string.Equals(linkedDocPhase.Name, phaseInLinkedDocument.Name))
                        {
                            int phaseFromMainDocumentIndex = phaseFromMainDocument
                                .get_Parameter(BuiltInParameter.PHASE_SEQUENCE_NUMBER).AsInteger();
                            int phaseInLinkedDocumentIndex = phaseInLinkedDocument
                                .get_Parameter(BuiltInParameter.PHASE_SEQUENCE_NUMBER).AsInteger();

                            // Example: the linked phases are Existing and New, and one entry maps
                            // a host phase with sequence 1 to linked Existing with sequence 1.
                            // Existing matches, New finds no entry, and the method returns false.
                            if (phaseFromMainDocumentIndex == phaseInLinkedDocumentIndex)
                            {
                                isPhaseMatched = true;
                                break;
                            }
                        }
                    }

                    if (!isPhaseMatched)
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
