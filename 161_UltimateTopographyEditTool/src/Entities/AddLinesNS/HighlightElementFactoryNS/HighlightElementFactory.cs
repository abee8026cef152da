/*
 * Returns one highlight object per picked Revit reference and reuses it when the same reference is
 * picked again. Init must run before Create, because it sets the document and the empty cache that
 * Create reads and fills. Create first searches the cache for an entry whose element still exists
 * and which the reference comparer matches; if none is found, it builds a new object by element
 * kind and caches it.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.AddLinesNS.HighlightElement;
using UltimateTopographyEditTool.Entities.AddLinesNS.ReferenceComparerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;
using UltimateTopographyEditTool.Entities.StoragesNS.EnvCreaseMarkStorageNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.AddLinesNS.HighlightElementFactoryNS
{
    internal class HighlightElementFactory : IHighlightElementFactory
    {
        private readonly IReferenceComparer _referenceComparer;
        private readonly IEnvCreaseMarkStorage _envCreaseMarkStorage;

        /// <summary>
        /// Init replaces this list, dropping every earlier entry. Entries whose elements became
        /// invalid are skipped on lookup but never removed.
        /// </summary>
        private IList<IHighlightElement> _alreadyCreated;
        private Document _doc;

        public HighlightElementFactory(
            IReferenceComparer referenceComparer,
            IEnvCreaseMarkStorage envCreaseMarkStorage)
        {
            _referenceComparer = referenceComparer;
            _envCreaseMarkStorage = envCreaseMarkStorage;
        }

        public IHighlightElement Create(Reference reference)
        {
            var result = GetAlreadyCreated(reference);
            if (result == null)
                result = CreateNew(reference);
            return result;
        }

        public void Init(Document doc)
        {
            _doc = doc;
            _alreadyCreated = new List<IHighlightElement>();
        }

        private IHighlightElement CreateNew(Reference reference)
        {
            var result = CreateHighlightElement(reference);
            // Crease objects returned by the storage are cached here too.
            _alreadyCreated.Add(result);
            return result;
        }

        private IHighlightElement CreateHighlightElement(Reference reference)
        {
            // The element is looked up through the container's current document, while the
            // validity checks use the document passed to Init.
            var element = IoCContainer.CurrentState.Document.GetElement(reference);

            // The mark check runs first, so a marked element gets its stored crease whatever its
            // type.
            if (_envCreaseMarkStorage.IsMarked(element))
                return GetEnvCreaseFromElement(element);

            if (element is TopographySurface)
                return new DirShapeElement(reference);

            // Linked models and imports both get geometry highlighting. Any other element ends up
            // as an OverridableElement.
            if (element is RevitLinkInstance)
                return new GeometryHighlightElement(reference);

            if (element is ImportInstance)
                return new GeometryHighlightElement(reference);

            return new OverridableElement(reference);
        }

        private IHighlightElement GetEnvCreaseFromElement(Element element) =>
            _envCreaseMarkStorage.GetCrease(element);

        private bool IsImportInstanceElement(RevitLinkInstance revitLinkInstance, Reference reference) =>
            revitLinkInstance.GetLinkDocument().GetElement(reference.LinkedElementId) is ImportInstance;

        private IHighlightElement GetAlreadyCreated(Reference reference) =>
            _alreadyCreated
                .Where(x => IsValidReference(x?.Reference))
                .FirstOrDefault(x => _referenceComparer.Compare(x.Reference, reference));

        private bool IsValidReference(Reference reference)
        {
            if (reference != null && reference.ElementId != null)
            {
                var element = _doc.GetElement(reference);
                // The reference counts as valid only if its element resolves in _doc and is still
                // a valid Revit object.
                return element != null && element.IsValidObject;
            }

            return false;
        }
    }
}
