/*
 * Supplies the element filter used to pick out link elements.
 */
using Autodesk.Revit.DB;

namespace InsertCivilData.Entities.FiltersFactoryNS
{
    internal interface IFiltersFactory
    {
        ElementFilter LinkElementFilter { get; }
    }
}
