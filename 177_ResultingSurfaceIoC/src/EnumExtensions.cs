using System;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal static class EnumExtensions
{
    /// <summary>
    /// Any value other than the two listed returns an empty string.
    /// </summary>
    public static string ToStringText(this SelectionMode processType)
    {
        switch (processType)
        {
            case SelectionMode.IgnoreExisting:
                return "IgnoreExisting";
            case SelectionMode.ConsiderExisting:
                return "ConsiderExisting";
            default:
                return String.Empty;
        }
    }
}
