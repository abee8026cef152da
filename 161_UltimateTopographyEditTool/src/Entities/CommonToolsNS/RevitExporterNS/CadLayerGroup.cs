/*
 * Groups imported CAD geometry by layer, then splits each layer into per-view groups that create
 * and hide elements in the host document. One constructor takes geometry already tagged with view
 * ids. The other takes visibility results keyed by reference and fetches the layer's geometry
 * through an analyser resolved from the IoC container. The layer name is read from the instance
 * document, while views and new elements belong to the host document and use the given transform.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CadVisibilityDefinerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CadVisibilityDefinerNS.ImportInstanceAnalyserNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.RevitExporterNS
{
    internal class CadLayerGroup
    {
        private readonly IImportInstanceAnalyser _importInstanceAnalyser;
        public ElementId LayerId { get; }
        public IList<CadViewGroup> Views { get; }
        public string Name { get; }
        public bool IsSelected { get; set; }

        public CadLayerGroup(IGrouping<ElementId, CadGeomElement> group, Document instanceDoc, Document hostDoc, Transform transform)
        {
            // New layer groups start out selected.
            IsSelected = true;
            LayerId = group.Key;
            // If the layer id does not resolve to a GraphicsStyle in the instance document, the
            // name falls back to an empty string.
            Name = (instanceDoc.GetElement(LayerId) as GraphicsStyle)?.GraphicsStyleCategory.Name ?? string.Empty;

            var cadIEementGroups = group.ToList();
            Views = cadIEementGroups
                .GroupBy(x => x.ViewId)
                .Select(s => new CadViewGroup(s, hostDoc, transform))
                .ToList();
        }
        public CadLayerGroup(
            IGrouping<Reference, VisibilityResult> group, 
            Document instanceDoc, 
            Document hostDoc, 
            Transform transform, 
            Reference importInstanceReference)
        {
            _importInstanceAnalyser = IoCContainer.ResolveMain<IImportInstanceAnalyser>();
            IsSelected = true;
            // Prefers the reference's LinkedElementId and falls back to its own ElementId when the
            // linked id is InvalidElementId.
            LayerId = group.Key.LinkedElementId.Equals(ElementId.InvalidElementId)
                ? group.Key.ElementId
                : group.Key.LinkedElementId;
            Name = (instanceDoc.GetElement(LayerId) as GraphicsStyle)?.GraphicsStyleCategory.Name ?? string.Empty;
           
            // This one geometry list is handed to every view group of the layer, so each view
            // receives all of the layer's geometry whichever results fall in it.
            var geomObjects = GetGeomObjects(importInstanceReference, LayerId);

            var list = group.ToList();
            Views = list
                .GroupBy(x => x.View.Id)
                .Select(s => new CadViewGroup(s, geomObjects, transform, hostDoc))
                .ToList();
        }

        private IList<GeometryObject> GetGeomObjects(Reference importInstanceReference, ElementId layerId)
        {
            return _importInstanceAnalyser.Get(importInstanceReference, LayerId);
        }

        /// <summary>
        /// Flattens the geometry of the view groups whose id matches the given view; if no group
        /// matches, the result is an empty list.
        /// </summary>
        public IList<GeometryObject> CollectGeomObjectByView(View view)
        {
            return Views
                .Where(x => x.ViewId.Equals(view.Id))
                .SelectMany(x => x.GeomObjElements)
                .Select(s => s.GeometryObject)
                .ToList();
        }

        public void CreateElements()
        {
            foreach (var view in Views)
            {
                view.CreateElements();
            }
        }

        public void HideElements()
        {
            foreach (var view in Views)
            {
                view.HideElements();
            }
        }
    }
}
