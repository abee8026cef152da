using System.Collections.Generic;
using Autodesk.Revit.DB;
using PlantingFamilyManager.Entities.EnvParameters;

namespace PlantingFamilyManager.Entities.EnvFamilyElements
{
    /// <summary>
    /// Stored geometry combination: its members, each stored as an element of its own.
    /// </summary>
    public class EnvGeomCombination : EnvGeometryObject
    {
        public List<EnvGeometryObject> GeometryCombinationList { get; set; } = new List<EnvGeometryObject>();
    }
}
