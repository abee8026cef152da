using Microsoft.VisualBasic.ApplicationServices;
using System.CodeDom.Compiler;
using System.ComponentModel;

[EditorBrowsable(EditorBrowsableState.Never), GeneratedCode("MyTemplate", "11.0.0.0")]
internal sealed class ApplicationHost : ApplicationBase
{
    // Methods
    public ApplicationHost()
    {
    }
}
