/*
 * Shows one geometry object as a Generic Models DirectShape in a given view. CreateElement builds
 * the shape on first use, or only unhides it when the element made earlier still exists;
 * HideElement hides it again. Polylines become bound lines, closed curves are split into two
 * Hermite splines, other objects are used as they are, and every piece DirectShape rejects is
 * dropped. A new shape is passed to ICadFakeElementStorage.Mark, gets a line thickness override of
 * 15 and is hidden in every view except the given one.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.AddLinesNS.CadFakeElementStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.RevitExporterNS
{
    internal class GeomObjectElement
    {
        readonly Document _doc;
        readonly GeometryObject _geometryObject;
        readonly View _view;
        /// <summary>
        /// Id of the shape made by CreateNewElement. It stays invalid until then, which
        /// IsValidElement reads as no shape yet.
        /// </summary>
        ElementId _elemId = ElementId.InvalidElementId;
        public GeomObjectElement(Document doc, GeometryObject geometryObject, View view)
        {
            _doc = doc;
            _geometryObject = geometryObject;
            _view = view;
        }

        public GeometryObject GeometryObject => _geometryObject;

        public void CreateElement()
        {
            if (IsValidElement())
            {
                UnhideElement();
                return;
            }

            CreateNewElement();
        }

        void CreateNewElement()
        {
            var directShape = DirectShape.CreateElement(_doc, new ElementId(BuiltInCategory.OST_GenericModel));
            _elemId = directShape.Id;
            
            IoCContainer.ResolveMain<ICadFakeElementStorage>().Mark(directShape);
            IoCContainer.ResolveMain<IInterfaceManager>().SetProjectLineThicknessOverride(directShape, 15);

            var finGeomObjects = GetFinGeomObject();
            finGeomObjects = ValidateGeomObjects(directShape, finGeomObjects);
            IoCContainer.ResolveMain<IInterfaceManager>().HideOnEachViewExcept(_elemId, _view);

            directShape.SetShape(finGeomObjects);
        }

        IList<GeometryObject> ValidateGeomObjects(DirectShape directShape, IList<GeometryObject> finGeomObjects)
        {
            // Each object is tested on its own, so one rejected piece does not discard the rest;
            // the result can be empty.
            return finGeomObjects.Where(x => directShape.IsValidShape(new List<GeometryObject> { x })).ToList();
        }

        IList<GeometryObject> GetFinGeomObject()
        {
            if (_geometryObject is PolyLine polyLine)
                return CreateLinesFromPolyLine(polyLine);

            if (_geometryObject is not Curve curve) return new List<GeometryObject> { _geometryObject };

            if (!curve.IsClosed) return new List<GeometryObject> { _geometryObject };

            List<XYZ> points = curve.Tessellate().ToList();
            // The halves share the middle point so they join. For example, 9 tessellated points
            // give separator 4, so the first range is indices 0–4 and the second 4–8, five points
            // each.
            int coordSeparatorNumber = (int)(points.Count / 2.0);

            List<XYZ> firstPoints = points.GetRange(0, coordSeparatorNumber + 1);
            List<XYZ> secondPoints = points.GetRange(coordSeparatorNumber, points.Count - 1 - coordSeparatorNumber + 1);

            List<GeometryObject> objects = new List<GeometryObject>();
            objects.Add(CreateHermit(firstPoints));
            objects.Add(CreateHermit(secondPoints));
            // A spline that fails to build comes back null and is dropped here, leaving zero, one
            // or two pieces.
            return objects.Where(x => x is not null).ToList();
        }

        IList<GeometryObject> CreateLinesFromPolyLine(PolyLine polyLine)
        {
            List<GeometryObject> objects = new List<GeometryObject>();
            IList<XYZ> coords = polyLine.GetCoordinates();
            double maxTol = CommonProperties.UsefulConstants.MaxVertexDistanceTolerance;
            for (int i = 0; i < coords.Count - 1; i++)
            {
                XYZ current = coords[i];
                XYZ next = coords[i + 1];
                
                // Segments shorter than the tolerance produce no line, so repeated or nearly equal
                // consecutive vertices are skipped.
                if (current.DistanceTo(next) < maxTol)
                    continue;
                
                objects.Add(Line.CreateBound(current, next));
            }

            return objects;
        }

        GeometryObject CreateHermit(IList<XYZ> firstPoints)
        {
            try
            {
                // Builds a non-periodic spline through the points; any exception yields null
                // instead of propagating.
                return HermiteSpline.Create(firstPoints, false);
            }
            catch
            {
                return null;
            }
        }

        void UnhideElement()
        {
            _view.UnhideElements(new List<ElementId>() { _elemId });
        }

        bool IsValidElement()
        {
            if (_elemId.Equals(ElementId.InvalidElementId)) return false;
            Element el = _doc.GetElement(_elemId);
            if (el is null) return false;
            return el.IsValidObject;
        }

        public void HideElement()
        {
            IoCContainer.ResolveMain<IInterfaceManager>().HideElement(_elemId);
        }
    }
}
