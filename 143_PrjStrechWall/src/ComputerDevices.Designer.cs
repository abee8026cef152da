using Microsoft.VisualBasic.Devices;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;

[EditorBrowsable(EditorBrowsableState.Never), GeneratedCode("MyTemplate", "11.0.0.0")]
internal sealed class ComputerDevices : Computer
{
    // Methods
    [DebuggerHidden, EditorBrowsable(EditorBrowsableState.Never)]
    public ComputerDevices()
    {
    }
}
