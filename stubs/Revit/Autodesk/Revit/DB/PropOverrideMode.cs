// Stand-in for the host (Revit API): how a DXF/DWG export writes overridden properties.
namespace Autodesk.Revit.DB
{
    public enum PropOverrideMode
    {
        ByEntity,
        ByLayer,
        NewLayer
    }
}
