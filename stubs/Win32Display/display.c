/* Stand-in for the Windows display calls (User32.dll MonitorFromPoint, Shcore.dll GetDpiForMonitor), which don't
   exist off Windows: one monitor, shown at the standard 96 DPI (scale 1), as the X virtual screen the tests run on.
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
