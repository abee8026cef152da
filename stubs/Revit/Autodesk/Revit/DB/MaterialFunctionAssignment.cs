// Stand-in for the host (Revit API): the function of a layer of a compound structure.
namespace Autodesk.Revit.DB
{
    public enum MaterialFunctionAssignment
    {
        None,
        Structure,
        Substrate,
        Insulation,
        Finish1,
        Finish2,
        Membrane,
        StructuralDeck
    }
}
