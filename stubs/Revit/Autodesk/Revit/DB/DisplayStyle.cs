// Stand-in for the host (Revit API): the display styles of a view.
namespace Autodesk.Revit.DB
{
    public enum DisplayStyle
    {
        Undefined = -1,
        Wireframe = 0,
        HLR = 1,
        Shading = 2,
        ShadingWithEdges = 3,
        Rendering = 4,
        Realistic = 5,
        FlatColors = 6,
        RealisticWithEdges = 7,
        Textures = 8,
        Raytrace = 9,
    }
}
