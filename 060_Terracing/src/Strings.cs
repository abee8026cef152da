/*
 * Holds one public, writable static string with a README caption.
 */
using System;

internal static class Strings
{
    public static String Text = "Resource File README";
}
