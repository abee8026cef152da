using System.CodeDom.Compiler;
using System.ComponentModel;
using Microsoft.VisualBasic.ApplicationServices;

[GeneratedCode("MyTemplate", "11.0.0.0")]
[EditorBrowsable(EditorBrowsableState.Never)]
internal sealed class MyApplication : ApplicationBase
{
	[System.Diagnostics.DebuggerNonUserCode]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public MyApplication()
	{
	}
}
