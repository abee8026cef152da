// Stand-in for the host (Revit API): what kind of geometry a reference points at.
namespace Autodesk.Revit.DB
{
    public enum ElementReferenceType
    {
        REFERENCE_TYPE_NONE,
        REFERENCE_TYPE_LINEAR,
        REFERENCE_TYPE_SURFACE,
        REFERENCE_TYPE_FOREIGN,
        REFERENCE_TYPE_INSTANCE,
        REFERENCE_TYPE_CUT_EDGE,
        REFERENCE_TYPE_MESH,
        REFERENCE_TYPE_SUBELEMENT
    }
}
