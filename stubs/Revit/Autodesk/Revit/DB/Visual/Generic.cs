// Stand-in for the host (Revit API): the property names of the generic appearance asset.
namespace Autodesk.Revit.DB.Visual
{
    public static class Generic
    {
        public static string GenericDiffuse => "generic_diffuse";
    }
}
