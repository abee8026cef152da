// Stand-in for the host (Revit API): an element that holds a material's structural or thermal asset.
namespace Autodesk.Revit.DB
{
    public class PropertySetElement : Element
    {
        private StructuralAsset _structuralAsset;
        private ThermalAsset _thermalAsset;

        public static PropertySetElement Create(Document document, StructuralAsset structuralAsset) =>
            document.AddElement(new PropertySetElement { Name = structuralAsset.Name, _structuralAsset = structuralAsset });

        public static PropertySetElement Create(Document document, ThermalAsset thermalAsset) =>
            document.AddElement(new PropertySetElement { Name = thermalAsset.Name, _thermalAsset = thermalAsset });

        public StructuralAsset GetStructuralAsset() => _structuralAsset;

        public ThermalAsset GetThermalAsset() => _thermalAsset;

        public void SetStructuralAsset(StructuralAsset structuralAsset) => _structuralAsset = structuralAsset;

        public void SetThermalAsset(ThermalAsset thermalAsset) => _thermalAsset = thermalAsset;
    }
}
