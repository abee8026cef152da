/*
 * Carries a Revit shape element's id together with a list of geometry objects; both start null.
 */
namespace RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel
{
    using Autodesk.Revit.DB;
    using System.Collections.Generic;
    public class ShapeGeom
    {
        public ShapeGeom()
        {
            
        }
        public ElementId ShapeId { get; set; }
        public List<GeometryObject> GeometryObjects { get; set; }
    }
}
