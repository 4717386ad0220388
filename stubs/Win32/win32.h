/* Stand-in for the Windows API (not the real one): its types and the process's window. */
#ifndef WIN32_STANDIN_H
#define WIN32_STANDIN_H

#include <stdint.h>

#define EXPORT __attribute__((visibility("default")))

typedef int32_t BOOL;
typedef intptr_t HWND;

#define TRUE 1
#define FALSE 0

typedef struct
{
    int32_t left, top, right, bottom;
} RECT;

/* The one window of this process, as the Unity player makes it. */
typedef struct
{
    HWND hwnd;
    char title[256];
    char class_name[64];
    RECT rect;
    BOOL visible;
    BOOL minimized;
    BOOL foreground;
    BOOL topmost;
    int32_t style;
    int32_t ex_style;
} window_t;

/* This process's window, made on first use; NULL for a handle that is not it. */
window_t *standin_window(void);
window_t *standin_window_of(HWND hwnd);

#endif
