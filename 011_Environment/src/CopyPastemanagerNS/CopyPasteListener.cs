using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;

namespace CopyPastemanagerNS.Entities.CopyPasteListenerNS
{
    /// <summary>
    /// Listens to the host's Copy to Clipboard command: when it runs, the elements selected at that
    /// moment are taken as copied, and their geometry (curves, polylines and the rest, as the host
    /// gives it) is what the curve tools paste.
    /// </summary>
    internal sealed class CopyPasteListener : ICopyPasteListener
    {
        private IList<GeometryObject> _geometryObjects = new List<GeometryObject>();

        /// <summary>
        /// Hooks the host's copy command.
        /// </summary>
        public void Register(UIControlledApplication application)
        {
            var binding = application.CreateAddInCommandBinding(RevitCommandId.LookupPostableCommandId(PostableCommand.CopyToClipboard));
            binding.BeforeExecuted += OnBeforeCopy;
        }

        private void OnBeforeCopy(object sender, BeforeExecutedEventArgs e)
        {
            var document = e.ActiveDocument;
            var uiDocument = new UIDocument(document);
            Copy(document, uiDocument.Selection.GetElementIds());
        }

        /// <summary>
        /// Takes the geometry of the elements as the copied geometry.
        /// </summary>
        public void Copy(Document document, ICollection<ElementId> elementIds)
        {
            var options = new Options();
            _geometryObjects = elementIds
                .Select(document.GetElement)
                .Where(x => x != null)
                .SelectMany(x => (IEnumerable<GeometryObject>)x.get_Geometry(options) ?? Enumerable.Empty<GeometryObject>())
                .ToList();
        }

        public IList<GeometryObject> GetGeometryObjects() => _geometryObjects;
    }
}
