/*
 * Three DPI kinds, pinned to the explicit values 0, 1 and 2.
 */
namespace UltimateTopographyEditTool.Entities.WindowLocationProviderNS
{
    public enum DpiType
    {
        Effective = 0,
        Angular = 1,
        Raw = 2,
    }
}
