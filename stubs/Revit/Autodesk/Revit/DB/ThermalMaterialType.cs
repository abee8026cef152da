// Stand-in for the host (Revit API): the kinds of thermal assets.
namespace Autodesk.Revit.DB
{
    public enum ThermalMaterialType
    {
        Undefined = 0,
        Solid = 1,
        Liquid = 2,
        Gas = 3
    }
}
