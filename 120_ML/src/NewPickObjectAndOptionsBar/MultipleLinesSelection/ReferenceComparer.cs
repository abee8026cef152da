/*
 * Decides whether two references point at the same thing. Element ids and linked element ids must
 * both match, and when both references sit on import instances, or on links whose linked element
 * is an import instance, their stable representations must match as well. The document is read
 * again from the shared LineSelectionState on every call.
 */
using Autodesk.Revit.DB;
using ML.NewPickObjectAndOptionsBar.Handlers;

namespace ML.NewPickObjectAndOptionsBar.MultipleLinesSelection
{
    public class ReferenceComparer
    {
        private Document _document;

        public bool Compare(Reference reference1, Reference reference2)
        {
            _document = ApplicationSettings.LineSelectionState.Doc;
            if (reference1 is null || reference2 is null)
            {
                return false;
            }

            // For ordinary elements, equal ids settle the answer. For two references to one
            // ImportInstance, equal ids are not enough: they compare false if their stable
            // representations differ.
            var isReferenceSame = Compare1(reference1, reference2);
            if (!isReferenceSame)
            {
                return false;
            }

            var bothOfTheNonLinkAndImportInstance = IsLinked(reference1, reference2);
            if (bothOfTheNonLinkAndImportInstance)
            {
                return Compare2(reference1, reference2);
            }

            return true;
        }

        private bool Compare2(Reference reference1, Reference reference2)
        {
            var isReferenceSame = reference1.ConvertToStableRepresentation(_document).Equals(reference2.ConvertToStableRepresentation(_document));
            return isReferenceSame;
        }

        private bool Compare1(Reference reference1, Reference reference2)
        {
            var isReferenceSame = reference1.ElementId.Equals(reference2.ElementId) && reference1.LinkedElementId.Equals(reference2.LinkedElementId);
            return isReferenceSame;
        }

        /// <summary>
        /// Returns true when both elements are ImportInstance, or when each reference resolves to a
        /// RevitLinkInstance whose linked element is an ImportInstance; one of each kind returns
        /// false.
        /// </summary>
        private bool IsLinked(Reference reference1, Reference reference2)
        {
            var el1 = _document.GetElement(reference1);
            var el2 = _document.GetElement(reference2);
            var bothOfTheImports = el1 is ImportInstance && el2 is ImportInstance;
            if (bothOfTheImports)
            {
                return true;
            }

            var bothOfTheNonLinks = IsLinked(reference1) && IsLinked(reference2);
            return bothOfTheNonLinks;
        }

        private bool IsLinked(Reference reference)
        {
            var element = _document.GetElement(reference);
            if (!(element is RevitLinkInstance linkInstance))
            {
                return false;
            }

            // An unloaded link gives a null link document, so the lookup yields null and the
            // reference does not count as an import.
            var linkDocument = linkInstance.GetLinkDocument();
            var element1 = linkDocument?.GetElement(reference.LinkedElementId);
            var isLinkedImport = element1 is ImportInstance;
            return isLinkedImport;
        }
    }
} 
