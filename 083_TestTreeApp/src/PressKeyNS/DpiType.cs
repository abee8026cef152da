/*
 * Names three ways of measuring display DPI: effective, angular and raw.
 */
namespace TestTreeApp.PressKeyNS
{
    public enum DpiType
    {
        Effective,
        Angular,
        Raw
    }
}
