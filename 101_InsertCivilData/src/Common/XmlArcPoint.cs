/*
 * Named arc points read from XML: center, start, end, and PI.
 */
namespace InsertCivilData.Common
{
    internal enum XmlArcPoint
    {
        Center,
        Start,
        End,
        PI
    }
}
