using Autodesk.Revit.DB;

namespace ArrangeFunctionAfter24
{
    /// <summary>
    /// What exists in the host from version 2024 on: toposolids.
    /// </summary>
    public static class After24
    {
        public static ElementFilter GetToposolidFilter() => new ElementClassFilter(typeof(Toposolid));
    }
}
