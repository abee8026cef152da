/*
 * Two sub-region kinds: Subregion is 0 and BuildingPad is 1.
 */
namespace UltimateTopographyEditTool.Common.EnumsNS
{
    internal enum EnvSubRegionType
    {
        Subregion = 0,
        BuildingPad = 1
    }
}
