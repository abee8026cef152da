using System;
using System.Runtime.InteropServices;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

/// <summary>
/// PostMessage returns false when the message cannot be queued. SendMessage blocks the caller until
/// the target window's thread has processed the message.
/// </summary>
internal static class NativeMethods {
    #region PInvokes

    /// <summary>
    /// Помещает сообщение в очередь сообщений окна и возвращается, не дожидаясь его обработки
    /// </summary>
    [DllImport("USER32.DLL")]
    public static extern bool PostMessage(IntPtr hWnd, uint Msg, uint wParam, uint lParam);
    
    /// <summary>
    /// Отправляет сообщение окну и ждет его обработки
    /// </summary>
    /// <param name="hWnd"></param>
    /// <param name="Msg">Действие, которое нужно выполнить в контейнере</param>
    /// <param name="wParam">Дополнительные параметры</param>
    /// <param name="lParam">Дополнительные параметры</param>
    [DllImport("USER32.DLL")]
    public static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, uint wParam, uint lParam);
    
    /// <summary>
    /// Переводит окно на передний план и активирует его
    /// </summary>
    [DllImport("user32.dll")]
    public static extern bool SetForegroundWindow(IntPtr hWnd);

    #endregion
}
