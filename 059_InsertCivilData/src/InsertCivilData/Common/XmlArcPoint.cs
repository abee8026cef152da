/*
 * Declares four arc point kinds: Center, Start, End, and PI.
 */
namespace InsertCivilData.Common
{
    internal enum XmlArcPoint
    {
        Center,
        Start,
        End,
        PI,
    }
}
