/*
 * Stand-in for gdi32.dll (not the real one): the device context of the one screen (user32.c's GetDC), at 96 dots
 * per inch (100% scaling); an index it does not know gives 0, as Windows does.
 */
#include "win32.h"

#define LOGPIXELSX 88

EXPORT int32_t GetDeviceCaps(intptr_t hdc, int32_t index)
{
    if (hdc != SCREEN_DC)
    {
        return 0;
    }
    switch (index)
    {
    case LOGPIXELSX:
        return SCREEN_DPI;
    default:
        return 0;
    }
}
