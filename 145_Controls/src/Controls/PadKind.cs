/*
 * Two pad kinds: Subregion is 0 and the default, BuildingPad is 1.
 */
namespace Controls;

internal enum PadKind
{
    Subregion = 0,
    BuildingPad = 1,
}
