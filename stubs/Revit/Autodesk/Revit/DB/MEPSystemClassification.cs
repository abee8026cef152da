// Stand-in for the host (Revit API): what a pipe or duct system carries.
namespace Autodesk.Revit.DB
{
    public enum MEPSystemClassification
    {
        UndefinedSystemClassification = 0,
        SupplyAir = 1,
        ReturnAir = 2,
        ExhaustAir = 3,
        SupplyHydronic = 7,
        ReturnHydronic = 8,
        DomesticHotWater = 16,
        DomesticColdWater = 17,
        Sanitary = 18
    }
}
