/*
 * Whether splitting starts fresh or proceeds to the next item.
 */
namespace InsertCivilData.Common
{
    internal enum StartSplitMode
    {
        Start,
        Next
    }
}
