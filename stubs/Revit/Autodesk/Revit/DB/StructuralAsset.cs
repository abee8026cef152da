// Stand-in for the host (Revit API): the structural properties of a material, by name and class.
namespace Autodesk.Revit.DB
{
    public class StructuralAsset
    {
        public StructuralAsset(string name, StructuralAssetClass structuralAssetClass)
        {
            Name = name;
            StructuralAssetClass = structuralAssetClass;
        }

        public string Name { get; set; }

        public StructuralAssetClass StructuralAssetClass { get; }
    }
}
