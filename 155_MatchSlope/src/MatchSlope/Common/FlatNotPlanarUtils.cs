using Autodesk.Revit.DB;

namespace MatchSlope.Common
{
    /// <summary>
    /// Tells slab types whose top can take a shape while their base stays flat: floor and roof types
    /// (flat slabs) whose structure holds a variable-thickness layer (the base stays planar).
    /// </summary>
    public static class FlatNotPlanarUtils
    {
        public static bool IsFlatElement(HostObjAttributes type) => type is FloorType || type is RoofType;

        public static bool IsPlanar(HostObjAttributes type) => type.GetCompoundStructure()?.VariableLayerIndex >= 0;
    }
}
