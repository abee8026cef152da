/*
 * Holds the Revit document, unit conversion constants and scale factors shared across the partial
 * class that turns Rhino 3dm content into Revit elements.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Rhino.FileIO;
using Rhino;
using Autodesk.Revit.DB.Visual;
using Material = Rhino.DocObjects.Material;
using RevitMaterial= Autodesk.Revit.DB.Material;
using Autodesk.Revit.DB.Structure;
using View = Autodesk.Revit.DB.View;
using Rhino.Geometry;
using Autodesk.Revit.Attributes;
using System.Windows.Markup;
using Autodesk.Revit.UI.Selection;

namespace InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel {
    /// <summary>
    /// Converts Rhino 3dm file elements to Revit elements.
    /// </summary>
         public partial class RhinoToRevitConverter{
        private Document _doc;
        private UIDocument _uidoc;
        private File3dm _model;
        /// <summary>
        /// Multiplying metres by this gives feet, Revit's internal length unit, so 2 m becomes
        /// 6.56168 ft.
        /// </summary>
        private const double METER_TO_FEET = 3.28084;
        private const double FEET_TO_METER = 0.3048;
        public RhinoToRevitConverter(Document doc) {
            _doc = doc;
            // Factor starts at 1.0, a neutral multiplier, until a caller sets it.
            Factor = 1.0;
        }
        public double Factor { get; set; }
        public double PointFactor { get; set; }
    }
    
}
