using GeometryConverter;
using System.ComponentModel.Design;
using System.Windows.Forms;

internal class Module1
{
    private static void df() { }
}
