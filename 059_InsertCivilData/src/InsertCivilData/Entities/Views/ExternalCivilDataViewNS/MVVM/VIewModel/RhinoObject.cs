using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using Color = System.Drawing.Color;

namespace InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel
{
    /// <summary>
    /// One object (or layer) of a Rhino file as the import keeps it: what it is in the file, where it goes in the
    /// host (category, family, level, material, style, type) and the shapes it was placed as. The host's objects
    /// (ids, level, material, style, points) have plain twins (…Int, …Id, …X/Y/Z) that the grid's JSON storage
    /// writes and reads back (Utilities.SerializeToJSON).
    /// </summary>
    public class RhinoObject
    {
        public string Name { get; set; }
        public string NameForGrid { get; set; }
        public string Layer { get; set; }
        public Guid LayerId { get; set; }
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public string UnitSystem { get; set; }
        public string Category { get; set; }
        public string RevitCategory { get; set; }
        public string RevitCategoryForGrid { get; set; }
        public Guid DefinitionId { get; set; }
        public List<Guid> RhinoIds { get; set; } = new List<Guid>();
        public int GroupNumber { get; set; }

        public Document Doc { get; set; }
        public List<ElementId> Shapes { get; set; } = new List<ElementId>();
        public List<long> ShapesInt { get; set; }
        public List<ShapeGeom> GeomObjects { get; set; }
        public List<Curve> Curves { get; set; }
        public List<RevitParameterInstance> RevitParameters { get; set; }

        public Level Level { get; set; }
        public long LevelId { get; set; }
        public double LevelCorrection { get; set; }
        public Material Material { get; set; }
        public long MaterialId { get; set; }
        public GraphicsStyle GraphicsStyle { get; set; }
        public long GraphicsStyleId { get; set; }
        public Color RhinoDisplayColor { get; set; }
        public Color LinesColor { get; set; }
        public ImportMaterialAs ImportMaterialAs { get; set; }
        public CheckTopography CanCreateTopography { get; set; }

        public ElementId TopoSolidTypeId { get; set; }
        public long TopoSolidTypeIdInt { get; set; }
        public ElementId NewFamilyId { get; set; }
        public long NewFamilyIdInt { get; set; }
        public string NewFamilyName { get; set; }
        public long FamilyForReplace { get; set; }
        public long CategoryForFamilyForReplace { get; set; }
        public ElementId FamilyInstanceHostId { get; set; }
        public long FamilyInstanceHostIdInt { get; set; }
        public ElementId RhinoReferenceId { get; set; }
        public long RhinoReferenceIdInt { get; set; }

        public XYZ OriginPoint { get; set; }
        public double OriginPointX { get; set; }
        public double OriginPointY { get; set; }
        public double OriginPointZ { get; set; }
        public XYZ CentralPoint { get; set; }
        public double CentralPointX { get; set; }
        public double CentralPointY { get; set; }
        public double CentralPointZ { get; set; }
        public List<XYZ> Locations { get; set; }
        public List<double> LocationsX { get; set; }
        public List<double> LocationsY { get; set; }
        public List<double> LocationsZ { get; set; }
        public List<double> RotationsX { get; set; }
        public List<double> RotationsY { get; set; }
        public List<double> RotationsZ { get; set; }

        public bool IsEnabled { get; set; }
        public bool Visisbility { get; set; }
        public bool IsChanged { get; set; }
        public bool IsRestored { get; set; }
        public bool IsSetVisible { get; set; }
        public bool IsPoint { get; set; }
        public bool isGrouped { get; set; }
        public bool isApplytransForm { get; set; }
        public bool IsSharedCoordinate { get; set; }
        public bool IsDuplicate { get; set; }
        public bool ImportAsCategory { get; set; }
        public bool ImportAsFamily { get; set; }
        public bool IsNewFamily { get; set; }
        public bool IsReplaceMaterial { get; set; }
        public bool IsReplaceGraphicsStyle { get; set; }
        public bool IsApplySystemFamimly { get; set; }
        public bool IsTopoSolid { get; set; }
        public bool IsFitForTopography { get; set; }

        /// <summary>
        /// The name that a material made for this colour carries: its red, green and blue values.
        /// </summary>
        public string GetColorName(Color color)
        {
            return $"R{color.R}G{color.G}B{color.B}";
        }

        /// <summary>
        /// Keeps the host of the family instance that the object was placed as (none when its first shape is no
        /// hosted instance), read while the shape still stands.
        /// </summary>
        public void SetHostId()
        {
            var instance = Shapes == null ? null : Shapes.Select(id => Doc.GetElement(id)).OfType<FamilyInstance>().FirstOrDefault();
            FamilyInstanceHostId = instance?.Host?.Id;
        }

        /// <summary>
        /// Keeps the insert point of each shape, in the order of Shapes, read while the shapes still stand.
        /// </summary>
        public void SetLocations()
        {
            if (Shapes == null)
                return;

            Locations = Shapes.Select(id => Doc.GetElement(id)).Where(e => e != null)
                .Select(e => LocationHelper.GetInsertPoint(e)).ToList();
        }

        /// <summary>
        /// An object placed as a floor or a toposolid takes the type that its shape has now in the document, so that
        /// a type changed in the host is kept when the object is placed again.
        /// </summary>
        public void UpdateFloorAndToposolid()
        {
            if (Shapes == null)
                return;

            var shape = Shapes.Select(id => Doc.GetElement(id)).FirstOrDefault(e => e is Floor || e is Toposolid);
            if (shape != null)
                TopoSolidTypeId = shape.GetTypeId();
        }
    }
}
