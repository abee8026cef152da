/* Stand-in for the Windows display calls (User32.dll MonitorFromPoint, Shcore.dll GetDpiForMonitor), which don't
   exist off Windows: one monitor, shown at the standard 96 DPI (scale 1), as the X virtual screen the tests run on;
   and for User32.dll's keyboard hook calls: a hook installs, on a keyboard that nobody presses here; and a message
   posted to a window (PostMessage) is queued for a window that nobody runs here.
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

int32_t PostMessage(intptr_t window, uint32_t msg, intptr_t wParam, intptr_t lParam) { return 1; }
