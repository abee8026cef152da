/* Stand-in for the Windows display calls (User32.dll MonitorFromPoint, Shcore.dll GetDpiForMonitor), which don't
   exist off Windows: one monitor, shown at the standard 96 DPI (scale 1), as the X virtual screen the tests run on;
   and for User32.dll's keyboard hook calls: a hook installs, on a keyboard that nobody presses here; and the keyboard
   and window-message calls that the rotate tool makes to end a pick (User32.dll SetForegroundWindow, GetAsyncKeyState,
   keybd_event, PostMessage): no key is held, and no host window is there to take a key or message.
   Built into libUser32.so and libShcore.so, which Mono loads for "User32.dll" and "Shcore.dll". */
#include <stdint.h>

typedef struct { int32_t x, y; } POINT;

intptr_t MonitorFromPoint(POINT pt, uint32_t flags) { return 1; }

int32_t GetDpiForMonitor(intptr_t monitor, int32_t dpiType, uint32_t *dpiX, uint32_t *dpiY)
{
    *dpiX = 96;
    *dpiY = 96;
    return 0;
}

typedef intptr_t (*HOOKPROC)(int32_t code, intptr_t wParam, intptr_t lParam);

intptr_t SetWindowsHookExW(int32_t idHook, HOOKPROC proc, intptr_t module, uint32_t threadId) { return 1; }

int32_t UnhookWindowsHookEx(intptr_t hook) { return 1; }

intptr_t CallNextHookEx(intptr_t hook, int32_t code, intptr_t wParam, intptr_t lParam) { return 0; }

uint32_t GetWindowThreadProcessId(intptr_t window, uint32_t *processId)
{
    if (processId)
        *processId = 0;
    return 0;
}

int32_t SetForegroundWindow(intptr_t window) { return 1; }

int16_t GetAsyncKeyState(int32_t virtualKey) { return 0; }

void keybd_event(int32_t virtualKey, uint8_t scan, uint32_t flags, int32_t extraInfo) { }

int32_t PostMessage(intptr_t window, uint32_t message, uint32_t wParam, uint32_t lParam) { return 0; }
