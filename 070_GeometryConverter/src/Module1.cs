/*
 * Adds an empty parameterless private static method to partial class Module1.
 */
using GeometryConverter;
using System.ComponentModel.Design;
using System.Windows.Forms;

internal partial class Module1
{
    private static void df() { }
}
