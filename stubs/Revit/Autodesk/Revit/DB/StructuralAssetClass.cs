// Stand-in for the host (Revit API): the classes of structural assets.
namespace Autodesk.Revit.DB
{
    public enum StructuralAssetClass
    {
        Undefined = 0,
        Basic = 1,
        Generic = 2,
        Metal = 3,
        Concrete = 4,
        Wood = 5,
        Liquid = 6,
        Gas = 7,
        Plastic = 8
    }
}
