/*
 * Stand-in for gdi32.dll (not the real one): the device context of the one screen (user32.c's GetDC), 1920x1080 at
 * 96 dots per inch (100% scaling); an index it does not know gives 0, as Windows does.
 */
#include "win32.h"

#define HORZRES 8
#define VERTRES 10
#define LOGPIXELSX 88
#define LOGPIXELSY 90

EXPORT int32_t GetDeviceCaps(intptr_t hdc, int32_t index)
{
    if (hdc != SCREEN_DC)
    {
        return 0;
    }
    switch (index)
    {
    case HORZRES:
        return SCREEN_WIDTH;
    case VERTRES:
        return SCREEN_HEIGHT;
    case LOGPIXELSX:
    case LOGPIXELSY:
        return SCREEN_DPI;
    default:
        return 0;
    }
}
