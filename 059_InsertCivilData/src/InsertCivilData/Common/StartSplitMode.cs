/*
 * Declares two split start modes: Start and Next.
 */
namespace InsertCivilData.Common
{
    internal enum StartSplitMode
    {
        Start,
        Next,
    }
}
