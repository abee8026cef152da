/*
 * Wraps one Revit solid or mesh, given directly or extracted from an element, and hands it to a
 * ProfileAnalizer to build a top mesh, a topography surface, a floor or a toposolid. Both
 * constructors set PossibleToRecognizeGeometry, and each builder method returns null without doing
 * any work when it is false. Each call creates a new ProfileAnalizer with the same tolerances, so
 * no analysis state is shared between calls.
 */
using Autodesk.Revit.DB.Architecture;
using System.Collections.Generic;
using System.Linq;

namespace RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.Geometryanakyzer
{
    public class GeometryAnalyzer
    {
        private Autodesk.Revit.DB.Document _doc;
        private Autodesk.Revit.DB.GeometryObject _geometryObject;

        /// <summary>
        /// Only Ztolerance and Xtolerance are passed to each ProfileAnalizer this class creates.
        /// </summary>
        private const double Ztolerance = 0.15;
        private const double Xtolerance = 0.149;
        private const double Ytolerance = 0.149;

        public bool PossibleToRecognizeGeometry = true;

        public GeometryAnalyzer(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.GeometryObject geometryObject)
        {
            _doc = doc;
            _geometryObject = geometryObject;
            // Any geometry object other than a Solid or Mesh is marked as unrecognizable, so every
            // builder method will return null.
            if(!(_geometryObject is Autodesk.Revit.DB.Solid) && !(_geometryObject is Autodesk.Revit.DB.Mesh))
            {
                PossibleToRecognizeGeometry = false;
            }
        }
        public GeometryAnalyzer(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.Element element)
        {
            // The document comes from the element itself rather than from the doc argument.
            _doc = element.Document;
            _geometryObject = GetGeometry(element);
            if (_geometryObject == null)
            { PossibleToRecognizeGeometry = false; }


        }

        private Autodesk.Revit.DB.GeometryObject GetGeometry(Autodesk.Revit.DB.Element element)
        {
                Autodesk.Revit.DB.GeometryElement geometryElement = element.get_Geometry(new Autodesk.Revit.DB.Options() { IncludeNonVisibleObjects = true, ComputeReferences = true });
                if (geometryElement == null)
                { return null; }
                // Gathers candidates from nested instances: solids with a volume of at least 0.001
                // and all meshes.
                var list = geometryElement
                .Where(x => x is Autodesk.Revit.DB.GeometryInstance)
                .Cast<Autodesk.Revit.DB.GeometryInstance>()
                .SelectMany(x => x.GetInstanceGeometry()
                            .Where(geometryObject => geometryObject is Autodesk.Revit.DB.Solid g && g.Volume >= 0.001 || geometryObject is Autodesk.Revit.DB.Mesh))
                .ToList();


                // Sorting comes before the face filter, so this picks the largest top-level solid
                // that has at least one face; any smaller top-level solids are never counted.
                var biggestSolid = geometryElement.OfType<Autodesk.Revit.DB.Solid>()
                .OrderByDescending(x => x.Volume)
                .Where(x => x.Faces.Cast<Autodesk.Revit.DB.Face>().Any())
                .FirstOrDefault();
                if (biggestSolid != null)
                { list.Add(biggestSolid); }

                list.AddRange(geometryElement.OfType<Autodesk.Revit.DB.Mesh>());
                int geometryCount = list.Count;
                // Geometry is returned only when exactly one candidate remains, for example one
                // instance mesh and no top-level geometry; one instance solid plus one top-level
                // solid gives two candidates and null.
                var geometryObj = geometryCount.Equals(1) ? list.First() : null;
                return geometryObj;
            
        }

        public Autodesk.Revit.DB.Mesh GetTopProfile()
        {
            // This null check is repeated in each builder method below, so callers must handle a
            // null result.
            if (!PossibleToRecognizeGeometry)
            { return null; }
            ProfileAnalizer profileAnalizer = new ProfileAnalizer(_doc, _geometryObject, Ztolerance, Xtolerance);
            
            return profileAnalizer.GetTopProfile();
        }
        public Autodesk.Revit.DB.Architecture.TopographySurface GetTopTopography()
        {
            if (!PossibleToRecognizeGeometry)
            { return null; }
            ProfileAnalizer profileAnalizer = new ProfileAnalizer(_doc, _geometryObject, Ztolerance, Xtolerance);
            
            return profileAnalizer.GetTopography();
        }
        public Autodesk.Revit.DB.Floor GetFloor(Autodesk.Revit.DB.FloorType floorType,Autodesk.Revit.DB.Level level)
        {
            if (!PossibleToRecognizeGeometry)
            { return null; }
            ProfileAnalizer profileAnalizer = new ProfileAnalizer(_doc, _geometryObject, Ztolerance, Xtolerance);

            return profileAnalizer.GetFloor(floorType,level);
        }
        public Autodesk.Revit.DB.Toposolid GetToposolid(Autodesk.Revit.DB.ElementId topoTypeId, Autodesk.Revit.DB.Level level)
        {
            
            if (!PossibleToRecognizeGeometry)
            { return null; }
            ProfileAnalizer profileAnalizer = new ProfileAnalizer(_doc, _geometryObject, Ztolerance, Xtolerance);

            return profileAnalizer.GetToposolid(topoTypeId,level);
        }
    }
}
