/* Stand-in for the Windows API (not the real one): its types and the process's window. */
#ifndef WIN32_STANDIN_H
#define WIN32_STANDIN_H

#include <stddef.h>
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

/* The one screen: its size, its dots per inch, and the device context GetDC gives for it. */
#define SCREEN_WIDTH 1920
#define SCREEN_HEIGHT 1080
#define SCREEN_DPI 96
#define SCREEN_DC ((intptr_t)0x5DC)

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
    /* The window procedure that takes the messages sent to the window (SetWindowLongPtr, GWLP_WNDPROC). */
    intptr_t (*wndproc)(HWND hwnd, uint32_t message, intptr_t wparam, intptr_t lparam);
} window_t;

/* This process's window, made on first use; NULL for a handle that is not it. */
window_t *standin_window(void);
window_t *standin_window_of(HWND hwnd);

/* The answer the user of a file or folder dialog gives (dialog.c): 1 with the chosen path in answer, 0 when the
   user cancels. */
typedef enum
{
    DIALOG_OPEN,
    DIALOG_SAVE,
    DIALOG_FOLDER
} dialog_kind;
int dialog_answer(dialog_kind kind, char *answer, size_t size);

#endif
