/*
 * Ways a named element with an id is grouped: regular, by type, or by category.
 */
namespace InsertCivilData.Common
{
    internal enum ElementWithNameAndIdType
    {
        Regular,
        ByType,
        ByCategory
    }
}
