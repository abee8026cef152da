using System;
using System.Runtime.InteropServices;
using System.Threading;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PressKeyNS;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// The window must be the top most window in order for the simulated keystroke to go to that window.
/// </summary>
internal sealed class KeyPressSender: IPressKey
{
     /// <summary>
     /// Static, so every instance posts to the handle set by the last Init call; until Init runs it
     /// stays zero.
     /// </summary>
     static IntPtr _hWnd = IntPtr.Zero;
     [STAThread]
    public void Init(UIApplication commandData)
    {
        _hWnd = commandData.MainWindowHandle;
    }

   public void Esc()
    {
        // 0x0100 is WM_KEYDOWN and 27 is the Escape virtual key; posting queues it to the window
        // without waiting for it to be handled.
        PostMessage(_hWnd, 0x0100, 27, 0);
    }

    public void EscFromKeyBoard()
    {
        // Goes through the global input stream, so it reaches whichever window has focus, not
        // necessarily the Revit window.
        SendKeyDown(0x1B);          
    }

    private void SendKeyDown(byte key)
    {
        SendKeyDown_Primary(key);
        // Short pause so the host sees a distinct press before the release.
        Thread.Sleep(10);
        SendKeyUp(key);            
    }

    private void SendKeyUp(byte key)
    {
        // Flag 2 marks a key-up event.
        keybd_event(key, 0, 2, 0);
    }

    private void SendKeyDown_Primary(byte key)
    {
        keybd_event(key, 0, 0, 0);
    }

    public void PushShift()
    {
        // Left Shift stays held until ReleaseShift is called; callers must pair the two.
        SendKeyDown_Primary(0xa0);
    }

    public void ReleaseShift()
    {
        SendKeyUp(0xa0);
    }
 
   public void SendString(string phrase)
   {
       // Each ASCII byte is sent as a virtual-key code, so only characters whose code matches a
       // key produce the expected input.
       foreach (var character in System.Text.Encoding.ASCII.GetBytes(phrase))
       {
           keybd_event(character, 0, 0, 0);
           keybd_event(character, 0, 2, 0);
       }
   }

  [DllImport("user32.dll", EntryPoint = "PostMessage")]
  extern private static bool PostMessage(IntPtr hWnd, uint Msg, int wParam, int lParam);
  [DllImport("user32.dll", EntryPoint = "keybd_event", SetLastError = true)]
  private extern static void keybd_event(byte bVk, byte bScan, int dwFlags, int dwExtraInfo);

}
