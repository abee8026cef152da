/*
 * Exposes one read-only Revit ElementFilter property named LinkElementFilter.
 */
using Autodesk.Revit.DB;

namespace InsertCivilData.Entities.FiltersFactoryNS
{
    internal interface IFiltersFactory
    {
        ElementFilter LinkElementFilter { get; }
    }
}
