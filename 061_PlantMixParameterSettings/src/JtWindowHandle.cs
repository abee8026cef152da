/*
 * Wraps a raw window handle as an IWin32Window so it can serve as the owner of WinForms dialogs.
 */
using System;
using System.Windows.Forms;
namespace PlantMixParameterSettings
{
	public class JtWindowHandle : IWin32Window
	{
		readonly IntPtr _hWnd;
		public JtWindowHandle(IntPtr h)
		{
			_hWnd = h;
		}
		public IntPtr Handle => _hWnd;
	}
}
