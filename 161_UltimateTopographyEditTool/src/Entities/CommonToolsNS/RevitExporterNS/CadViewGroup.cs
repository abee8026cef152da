/*
 * Holds one layer's geometry for one host view, wrapping each transformed curve or polyline in a
 * GeomObjectElement that can create or hide its element in that view. The constructors differ in
 * where the geometry comes from: either the CadGeomElement group's own objects or a list supplied
 * by the layer group.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CadVisibilityDefinerNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.RevitExporterNS
{
    internal class CadViewGroup
    {
        public ElementId ViewId { get; }
        public IList<GeomObjectElement> GeomObjElements { get; }

        public CadViewGroup(IGrouping<ElementId, CadGeomElement> group, Document hostDoc, Transform transform)
        {
            ViewId = group.Key;
            var cadIEementGroups = group.ToList();
            GeomObjElements = cadIEementGroups
                .Select(s => s.GeomObject)
                .Select(s => TransformGeomObject(s, transform))
                .Select(s => new GeomObjectElement(hostDoc, s, hostDoc.GetElement(ViewId) as View))
                .ToList();
        }

        public CadViewGroup(IGrouping<ElementId, VisibilityResult> group, Document hostDoc, Transform transform)
        {
            ViewId = group.Key;
        }

        public CadViewGroup(IGrouping<ElementId, VisibilityResult> group, IList<GeometryObject> geomObjects, Transform transform, Document hostDoc)
        {
            ViewId = group.Key;
            var view = hostDoc.GetElement(ViewId) as View;
            // The visibility results in the group are used only for their key; every element comes
            // from geomObjects.
            GeomObjElements = geomObjects
                .Select(s => TransformGeomObject(s, transform))
                .Select(s => new GeomObjectElement(hostDoc, s, view))
                .ToList();
        }

        /// <summary>
        /// Curves are copied with CreateTransformed and polylines with GetTransformed; any other
        /// geometry type maps to null.
        /// </summary>
        private GeometryObject TransformGeomObject(GeometryObject geomObject, Transform transform)
        {
            return geomObject is Curve line
                ? line.CreateTransformed(transform)
                : geomObject is PolyLine polyline 
                    ? polyline.GetTransformed(transform) 
                    : null;
        }

        public void CreateElements()
        {
            foreach (var element in GeomObjElements)
            {
               element.CreateElement();
            }
        }

        public void HideElements()
        {
            foreach (var element in GeomObjElements)
            {
                element.HideElement();
            }
        }
    }
}
