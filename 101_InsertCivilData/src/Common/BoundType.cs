/*
 * Which end a bound is measured from: the start or the end.
 */
namespace InsertCivilData.Common
{
    internal enum BoundType
    {
        FromEnd,
        FromStart
    }
}
