/*
 * Reports whether one registry value, read through RegistryStore, equals a fixed expected string.
 */
using Autodesk.Revit.UI;
using Microsoft.VisualBasic.CompilerServices;
using Process = System.Diagnostics.Process;

[StandardModule]
internal sealed class StatusChecks
{
    internal static bool IsActivated()
    {
        // CompareString with false makes a case-sensitive binary comparison, and 0 means the two
        // strings are equal.
        if (Operators.CompareString(RegistryStore.ReadStringValue(StringDecoder.jb(1483169232), StringDecoder.jb(1483169222), StringDecoder.jb(1483169257)), StringDecoder.jb(1483169249), false) == 0)
        {
            bool result = true;
            return result;
        }

        bool result2 = false;
        return result2;
    }
}
