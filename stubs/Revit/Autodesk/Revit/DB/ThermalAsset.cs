// Stand-in for the host (Revit API): the thermal properties of a material, by name and material type.
namespace Autodesk.Revit.DB
{
    public class ThermalAsset
    {
        public ThermalAsset(string name, ThermalMaterialType thermalMaterialType)
        {
            Name = name;
            ThermalMaterialType = thermalMaterialType;
        }

        public string Name { get; set; }

        public ThermalMaterialType ThermalMaterialType { get; }
    }
}
