/*
 * Picks one Revit solid or mesh, either given directly or taken from an element, and passes it to
 * ProfileAnalizer to build a top-profile mesh. Both constructors set PossibleToRecognizeGeometry,
 * and GetTopProfile returns null without calling the analyzer while it is false.
 */
using Autodesk.Revit.DB;
using Geometryanakyzer.MeshFunctions;
using System.Collections.Generic;
using System.Linq;

namespace Geometryanakyzer
{
    public class GeometryAnalyzer
    {
        private Document _doc;
        private GeometryObject _geometryObject;
        public bool PossibleToRecognizeGeometry = false;

        const double Ztolerance = 0.15;
        const double Xtolerance = 0.149;
        const double Ytolerance = 0.149;

        public GeometryAnalyzer(Document doc, GeometryObject geometryObject)
        {
            _geometryObject = geometryObject;
            _doc = doc;
            
            // Any other geometry kind leaves the flag false, so GetTopProfile returns null.
            if (!(_geometryObject is Solid) && !(_geometryObject is Mesh)) return;

            PossibleToRecognizeGeometry = true;
        }
        public GeometryAnalyzer(Element element)
        {
            _doc = element.Document;
            _geometryObject = GetGeometry(element);

            // Any non-null result is accepted, because GetGeometry returns only solids or meshes.
            if (_geometryObject == null) return;

            PossibleToRecognizeGeometry = true;
        }

        private GeometryObject GetGeometry(Autodesk.Revit.DB.Element element)
        {
            Options options = new Options
            {
                IncludeNonVisibleObjects = false,
                ComputeReferences = false
            };
            GeometryElement geomElement = element.get_Geometry(options);
            if (geomElement == null) return null;

            List<GeometryObject> geometryObjects = geomElement
                .Where(x => x is GeometryInstance)
                .Cast<GeometryInstance>()
                .SelectMany(x => x.GetInstanceGeometry().Where(geometryObject =>
                {
                    var solid = geometryObject as Solid;
                    // This reads as (a solid with volume at least 0.0001) or (a mesh), because &&
                    // binds tighter than ||, so tiny or empty instance solids are dropped.
                    return solid != null && solid.Volume >= 0.0001 || geometryObject is Mesh;
                }))
                .ToList();
            // Sorting happens before filtering, so a large faceless solid is skipped and the next
            // largest solid that has faces is used.
            var solids = geomElement
                .OfType<Solid>()
                .OrderByDescending(x => x.Volume)
                .Where(x => x.Faces.Cast<Face>().Any())
                .FirstOrDefault();
            bool isSolid = solids != null ? true : false;
            if (isSolid) geometryObjects.Add(solids);

            geometryObjects.AddRange(geomElement.OfType<Mesh>());

            int count = geometryObjects.Count;
            // Instance results are added first, so they win over the element's own solid and
            // meshes; an empty list gives null.
            return count != 0 ? geometryObjects.First() : null;
        }

        public Mesh GetTopProfile()
        {
            if (PossibleToRecognizeGeometry == false) return null;

            var M2Converter = new ProfileAnalizer(_doc, _geometryObject, SerializedArrays.GetDouble(0), SerializedArrays.GetDouble(1));
            Mesh profile = M2Converter.GetTopProfile();
            return profile;

        }
    }
}
