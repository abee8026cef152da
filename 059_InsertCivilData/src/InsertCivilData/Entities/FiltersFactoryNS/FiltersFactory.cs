/*
 * Builds, on each read, a filter for elements that carry extensible-storage data under the Guid of
 * the link-element mark storage resolved from the IoC container.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using InsertCivilData.Entities.Storages.LinkElementMarkStorageNS;
using InsertCivilData.IoC;

namespace InsertCivilData.Entities.FiltersFactoryNS;

internal class FiltersFactory : IFiltersFactory
{
    public FiltersFactory()
    {
    }

    public ElementFilter LinkElementFilter
    {
        get
        {
            var guid = IoCContainer.ResolveMain<ILinkElementMarkStorage
            >().Guid;
            return new ExtensibleStorageFilter(guid);
        }
    }
}
