using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Класс для эмуляции нажатий клавиш в главном окне
/// </summary>
internal sealed class InputSimulator : IToolCommandHandler
{
    /// <summary>
    /// Отправляет сообщение окну
    /// </summary>
    /// <param name="hWnd">Идентификатор окна</param>
    /// <param name="msg">Константа из библиотеки WinApi</param>
    /// <param name="wParam">Число, системы</param>
    /// <param name="lParam">Обязательный параметр, всегда равен нулю</param>
    /// <returns>Отправлено ли сообщение</returns>
    [DllImport("user32.dll")]
    private static extern bool PostMessage(IntPtr hWnd, uint msg, int wParam, int lParam);
    /// <summary>
    /// Отсылает представление win32 событий
    /// </summary>
    /// <param name="bVk">Виртуальный код ключа</param>
    /// <param name="bScan">Код сканирования ключа</param>
    /// <param name="dwFlags">Действие, которое можно совершить с кнопкой</param>
    /// <param name="dwExtraInfo">Дополнительные переменные</param>
    [DllImport("user32.dll", SetLastError = true)]
    private static extern void keybd_event(byte bVk, byte bScan, int dwFlags, int dwExtraInfo);
    /// <summary>
    /// Идентификатор окна в системе
    /// </summary>
    private static IntPtr handle = IntPtr.Zero;
    /// <summary>
    /// Запоминает главное окно приложения
    /// </summary>
    /// <param name="application">Приложение</param>
    [STAThread]
    public void Run(UIApplication application)
    {
        // The handle is static, so it is shared by all instances. It stays zero until Run is
        // called.
        handle = application.MainWindowHandle;
    }
    /// <summary>
    /// Отправляет нажатие Escape главному окну
    /// </summary>
    public void RunWithoutContext()
    {
        // 256 is WM_KEYDOWN and 27 is the Escape virtual key. The message is queued to the main
        // window, not sent through global input.
        PostMessage(handle, 256u, 27, 0);
    }
    /// <summary>
    /// Нажимает Escape
    /// </summary>
    public void Cancel()
    {
        // This goes through global keyboard input, so Escape reaches whichever window has focus,
        // not only the main window.
        PressKey(27);
    }
    /// <summary>
    /// Нажимает и отпускает клавишу
    /// </summary>
    /// <param name="key">Виртуальный код клавиши</param>
    private void PressKey(byte key)
    {
        KeyDown(key);
        // The short pause lets the key-down be seen before the key-up arrives.
        Thread.Sleep(10);
        KeyUp(key);
    }
    /// <summary>
    /// Отпускает клавишу
    /// </summary>
    /// <param name="key">Виртуальный код клавиши</param>
    private void KeyUp(byte key)
    {
        // Flag 2 is KEYEVENTF_KEYUP. Flag 0, used in KeyDown, is a press.
        keybd_event(key, 0, 2, 0);
    }
    /// <summary>
    /// Зажимает клавишу
    /// </summary>
    /// <param name="key">Виртуальный код клавиши</param>
    private void KeyDown(byte key)
    {
        keybd_event(key, 0, 0, 0);
    }
    /// <summary>
    /// Зажимает левый Shift
    /// </summary>
    public void Complete()
    {
        // 160 is the left Shift virtual key. It stays held until Undo releases it, so each
        // Complete call needs a matching Undo.
        KeyDown(160);
    }
    /// <summary>
    /// Отпускает левый Shift
    /// </summary>
    public void Undo()
    {
        KeyUp(160);
    }
    /// <summary>
    /// Набирает текст нажатиями клавиш
    /// </summary>
    /// <param name="text">Текст</param>
    public void RunNamed(string text)
    {
        // Each ASCII byte is sent directly as a virtual key code with no modifier handling.
        // Characters outside ASCII come out as '?'.
        foreach (byte key in Encoding.ASCII.GetBytes(text))
        {
            keybd_event(key, 0, 0, 0);
            keybd_event(key, 0, 2, 0);
        }
    }
}
