using System;
using System.Runtime.InteropServices;

namespace ML.NewPickObjectAndOptionsBar.Handlers
{
	public static class PressKey
	{
		[DllImport("USER32.DLL")]
		public static extern IntPtr SendMessage(
			IntPtr hWnd, // handle of destination window
			uint msg, // message to send
			uint wParam, // first message parameter
			uint lParam // second message parameter
		);

		[DllImport("USER32.DLL")]
		public static extern bool PostMessage(
			IntPtr hWnd, // handle of destination window
			uint msg, // message to send
			uint wParam, // first message parameter
			uint lParam // second message parameter
		);

		[DllImport("user32.dll")]
		private static extern uint MapVirtualKey(uint uCode, uint uMapType);

		[DllImport("user32.dll")]
		public static extern bool SetForegroundWindow(IntPtr hWnd);

		public enum KEYBOARD_MSG : uint
		{
			WM_KEYDOWN = 0x0100,
			WM_KEYUP = 0x0101
		};

		public static void OneKey(IntPtr handle, char letter)
		{
			// Map type 0 turns a virtual-key code into its hardware scan code, which goes in bits
			// 16-23 of lParam.
			uint ascii = MapVirtualKey(letter, 0);
			uint lParamUp = 1 | (ascii << 16);
			// 0xC0000001 sets the previous-state and transition bits, as a key-up message expects,
			// with a repeat count of 1.
			uint lParamDown = 0xC0000001 | (ascii << 16);
			// The key-up flags are passed with WM_KEYDOWN and the key-down flags with WM_KEYUP.
			PostMessage(handle, (uint) KEYBOARD_MSG.WM_KEYDOWN, letter, lParamUp);
			PostMessage(handle, (uint) KEYBOARD_MSG.WM_KEYUP, letter, lParamDown);
		}

		/// <summary>
		/// Each character is posted as its own down and up pair, in order; PostMessage returns
		/// before the window processes them.
		/// </summary>
		public static void Keys(IntPtr revitHandle, string command)
		{
			foreach (char l in command)
			{
				OneKey(revitHandle, l);
			}
		}
	}
}
