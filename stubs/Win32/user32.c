/*
 * Stand-in for user32.dll (not the real one): this process has one window, the Unity player's, titled after the
 * program's exe; the window functions read and write its plain state, and a message sent to it goes to its window
 * procedure (the default one handles none, until the program sets its own). The only other program's window is the host
 * live-streaming client's, when a setting names it:
 *
 *   WIN32_HOST_WINDOW    the host client's window title: FindWindow finds that window too, and the host takes the
 *                        WM_COPYDATA messages sent to it, answering 1 (handled).
 *   WIN32_HOST_MESSAGES  a file the host writes each message it takes to, one line "<dwData> <text>" (appended);
 *                        standard output when unset.
 *
 * Without WIN32_HOST_WINDOW there is no other window: FindWindow finds only this one, and messages to other windows
 * reach no program.
 */
#define _GNU_SOURCE
#include <errno.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>

#include "win32.h"

#define WS_OVERLAPPEDWINDOW 0x00CF0000
#define WS_VISIBLE 0x10000000
#define WS_MINIMIZE 0x20000000
#define WS_EX_TOPMOST 0x00000008
#define WS_EX_WINDOWEDGE 0x00000100
#define WS_EX_LAYERED 0x00080000
#define WS_EX_APPWINDOW 0x00040000
#define GWL_STYLE (-16)
#define GWL_EXSTYLE (-20)
#define GWLP_WNDPROC (-4)
#define HWND_TOPMOST ((HWND)-1)
#define HWND_NOTOPMOST ((HWND)-2)
#define SWP_NOSIZE 0x0001
#define SWP_NOMOVE 0x0002
#define SWP_NOZORDER 0x0004
#define SWP_NOACTIVATE 0x0010
#define SWP_SHOWWINDOW 0x0040
#define SWP_HIDEWINDOW 0x0080
#define SM_CXSCREEN 0
#define SM_CYSCREEN 1
#define WM_COPYDATA 0x004A
/* The host client's window; its low bits keep it apart from this process's window handles. */
#define HOST_HWND ((HWND)0x10001)

static window_t window;
static pthread_once_t window_once = PTHREAD_ONCE_INIT;

/* The default window procedure: it handles none of the messages it is given (0, "not handled", for WM_COPYDATA). */
static intptr_t default_window_proc(HWND hwnd, uint32_t message, intptr_t wparam, intptr_t lparam)
{
    return 0;
}

/* The Unity player titles its window after the product, which is the exe's name: the first argument that ends in
   ".exe" (the program run by mono), else the process name. */
static void title_from_command_line(char *title, size_t size)
{
    char args[4096];
    size_t length = 0;
    FILE *f = fopen("/proc/self/cmdline", "rb");
    if (f != NULL)
    {
        length = fread(args, 1, sizeof(args) - 1, f);
        fclose(f);
    }
    args[length] = '\0';
    for (size_t i = 0; i < length; i += strlen(args + i) + 1)
    {
        const char *arg = args + i;
        size_t n = strlen(arg);
        if (n > 4 && strcasecmp(arg + n - 4, ".exe") == 0)
        {
            const char *base = strrchr(arg, '/');
            base = base != NULL ? base + 1 : arg;
            snprintf(title, size, "%.*s", (int)(strlen(base) - 4), base);
            return;
        }
    }
    snprintf(title, size, "%s", program_invocation_short_name);
}

static void make_window(void)
{
    window.hwnd = (HWND)(0x10000 + ((intptr_t)getpid() << 4));
    title_from_command_line(window.title, sizeof(window.title));
    snprintf(window.class_name, sizeof(window.class_name), "UnityWndClass");
    /* A new player window: 1024x768 in the middle of the screen, shown and active. */
    window.rect.left = (SCREEN_WIDTH - 1024) / 2;
    window.rect.top = (SCREEN_HEIGHT - 768) / 2;
    window.rect.right = window.rect.left + 1024;
    window.rect.bottom = window.rect.top + 768;
    window.visible = TRUE;
    window.foreground = TRUE;
    window.style = WS_OVERLAPPEDWINDOW;
    window.ex_style = WS_EX_WINDOWEDGE | WS_EX_APPWINDOW;
    window.wndproc = default_window_proc;
}

window_t *standin_window(void)
{
    pthread_once(&window_once, make_window);
    return &window;
}

window_t *standin_window_of(HWND hwnd)
{
    window_t *w = standin_window();
    return hwnd != 0 && hwnd == w->hwnd ? w : NULL;
}

typedef BOOL (*WNDENUMPROC)(HWND hwnd, intptr_t lparam);

EXPORT BOOL EnumWindows(WNDENUMPROC proc, intptr_t lparam)
{
    proc(standin_window()->hwnd, lparam);
    return TRUE;
}

EXPORT uint32_t GetWindowThreadProcessId(HWND hwnd, uint32_t *process_id)
{
    window_t *w = standin_window_of(hwnd);
    if (process_id != NULL)
    {
        *process_id = w != NULL ? (uint32_t)getpid() : 0;
    }
    /* The window belongs to the process's main thread. */
    return w != NULL ? (uint32_t)getpid() : 0;
}

EXPORT int32_t GetClassName(HWND hwnd, char *buffer, int32_t size)
{
    window_t *w = standin_window_of(hwnd);
    if (w == NULL || buffer == NULL || size <= 0)
    {
        return 0;
    }
    snprintf(buffer, (size_t)size, "%s", w->class_name);
    return (int32_t)strlen(buffer);
}

/* The host client's window title, or NULL when there is no host window. */
static const char *host_title(void)
{
    const char *title = getenv("WIN32_HOST_WINDOW");
    return title != NULL && title[0] != '\0' ? title : NULL;
}

/* Class and title are matched without regard to case; a NULL or empty class and a NULL title match any. The host's
   window is found by its title alone. */
EXPORT HWND FindWindow(const char *class_name, const char *title)
{
    window_t *w = standin_window();
    const char *host = host_title();
    if (host != NULL && (class_name == NULL || class_name[0] == '\0') && title != NULL && strcasecmp(title, host) == 0)
    {
        return HOST_HWND;
    }
    if (class_name != NULL && class_name[0] != '\0' && strcasecmp(class_name, w->class_name) != 0)
    {
        return 0;
    }
    if (title != NULL && strcasecmp(title, w->title) != 0)
    {
        return 0;
    }
    return w->hwnd;
}

EXPORT HWND GetForegroundWindow(void)
{
    window_t *w = standin_window();
    return w->foreground ? w->hwnd : 0;
}

EXPORT BOOL SetForegroundWindow(HWND hwnd)
{
    window_t *w = standin_window_of(hwnd);
    if (w == NULL)
    {
        return FALSE;
    }
    w->foreground = TRUE;
    return TRUE;
}

#define SW_SHOWNORMAL 1
#define SW_SHOWMINIMIZED 2

/* Returns whether the window was visible before. */
EXPORT BOOL ShowWindow(HWND hwnd, int32_t command)
{
    window_t *w = standin_window_of(hwnd);
    if (w == NULL)
    {
        return FALSE;
    }
    BOOL was_visible = w->visible;
    switch (command)
    {
    case SW_SHOWMINIMIZED:
        /* A minimized window gives up the keyboard to the window behind it. */
        w->visible = TRUE;
        w->minimized = TRUE;
        w->foreground = FALSE;
        break;
    case SW_SHOWNORMAL:
    default:
        w->visible = TRUE;
        w->minimized = FALSE;
        w->foreground = TRUE;
        break;
    }
    return was_visible;
}

EXPORT int32_t GetWindowLong(HWND hwnd, int32_t index)
{
    window_t *w = standin_window_of(hwnd);
    if (w == NULL)
    {
        return 0;
    }
    switch (index)
    {
    case GWL_STYLE:
        return w->style | (w->visible ? WS_VISIBLE : 0) | (w->minimized ? WS_MINIMIZE : 0);
    case GWL_EXSTYLE:
        return w->ex_style | (w->topmost ? WS_EX_TOPMOST : 0);
    default:
        return 0;
    }
}

/* Returns the value before. */
EXPORT int32_t SetWindowLong(HWND hwnd, int32_t index, int32_t value)
{
    window_t *w = standin_window_of(hwnd);
    int32_t before = GetWindowLong(hwnd, index);
    if (w == NULL)
    {
        return 0;
    }
    switch (index)
    {
    case GWL_STYLE:
        w->visible = (value & WS_VISIBLE) != 0;
        w->minimized = (value & WS_MINIMIZE) != 0;
        w->style = value & ~(WS_VISIBLE | WS_MINIMIZE);
        break;
    case GWL_EXSTYLE:
        /* The topmost state is set by SetWindowPos, not by the style. */
        w->ex_style = value & ~WS_EX_TOPMOST;
        break;
    default:
        return 0;
    }
    return before;
}

/* GWLP_WNDPROC sets the window's procedure; the other indexes are SetWindowLong's. Returns the value before. */
EXPORT intptr_t SetWindowLongPtr(HWND hwnd, int32_t index, intptr_t value)
{
    window_t *w = standin_window_of(hwnd);
    if (w == NULL || index != GWLP_WNDPROC)
    {
        return SetWindowLong(hwnd, index, (int32_t)value);
    }
    intptr_t before = (intptr_t)w->wndproc;
    w->wndproc = (intptr_t (*)(HWND, uint32_t, intptr_t, intptr_t))value;
    return before;
}

/* Hands a message on to the procedure that a window had before its program set its own. */
EXPORT intptr_t CallWindowProc(intptr_t (*proc)(HWND, uint32_t, intptr_t, intptr_t), HWND hwnd, uint32_t message,
                               intptr_t wparam, intptr_t lparam)
{
    return proc(hwnd, message, wparam, lparam);
}

EXPORT BOOL SetWindowPos(HWND hwnd, HWND insert_after, int32_t x, int32_t y, int32_t cx, int32_t cy, uint32_t flags)
{
    window_t *w = standin_window_of(hwnd);
    if (w == NULL)
    {
        return FALSE;
    }
    if (!(flags & SWP_NOMOVE))
    {
        w->rect.right = x + (w->rect.right - w->rect.left);
        w->rect.bottom = y + (w->rect.bottom - w->rect.top);
        w->rect.left = x;
        w->rect.top = y;
    }
    if (!(flags & SWP_NOSIZE))
    {
        w->rect.right = w->rect.left + cx;
        w->rect.bottom = w->rect.top + cy;
    }
    if (!(flags & SWP_NOZORDER))
    {
        if (insert_after == HWND_TOPMOST)
        {
            w->topmost = TRUE;
        }
        else if (insert_after == HWND_NOTOPMOST)
        {
            w->topmost = FALSE;
        }
    }
    if (flags & SWP_SHOWWINDOW)
    {
        w->visible = TRUE;
    }
    if (flags & SWP_HIDEWINDOW)
    {
        w->visible = FALSE;
        w->foreground = FALSE;
    }
    if (!(flags & SWP_NOACTIVATE) && w->visible)
    {
        w->foreground = TRUE;
    }
    return TRUE;
}

EXPORT BOOL MoveWindow(HWND hwnd, int32_t x, int32_t y, int32_t width, int32_t height, BOOL repaint)
{
    window_t *w = standin_window_of(hwnd);
    if (w == NULL)
    {
        return FALSE;
    }
    w->rect.left = x;
    w->rect.top = y;
    w->rect.right = x + width;
    w->rect.bottom = y + height;
    return TRUE;
}

EXPORT BOOL GetWindowRect(HWND hwnd, RECT *rect)
{
    window_t *w = standin_window_of(hwnd);
    if (w == NULL || rect == NULL)
    {
        return FALSE;
    }
    *rect = w->rect;
    return TRUE;
}

/* One screen of 1920x1080; other metrics are 0, as Windows gives for an index it does not know. */
EXPORT int32_t GetSystemMetrics(int32_t index)
{
    switch (index)
    {
    case SM_CXSCREEN:
        return SCREEN_WIDTH;
    case SM_CYSCREEN:
        return SCREEN_HEIGHT;
    default:
        return 0;
    }
}

/* WM_COPYDATA's block: the kind of the data, its size in bytes and where it is. */
typedef struct
{
    intptr_t dwData;
    uint32_t cbData;
    const char *lpData;
} COPYDATASTRUCT;

/* This process's window: its window procedure's answer, on the caller's thread (the window's, as the program and the
   Player's commands run on the main thread). The host's window takes WM_COPYDATA: it writes the message's kind and
   text (without the trailing NUL that the sender counts) and answers 1. */
EXPORT intptr_t SendMessage(HWND hwnd, uint32_t message, intptr_t wparam, intptr_t lparam)
{
    const COPYDATASTRUCT *data = (const COPYDATASTRUCT *)lparam;
    window_t *w = standin_window_of(hwnd);
    if (w != NULL)
    {
        return w->wndproc(hwnd, message, wparam, lparam);
    }
    if (hwnd != HOST_HWND || host_title() == NULL || message != WM_COPYDATA)
    {
        return 0;
    }
    const char *file = getenv("WIN32_HOST_MESSAGES");
    FILE *f = file != NULL ? fopen(file, "ab") : stdout;
    if (f == NULL)
    {
        return 0;
    }
    int length = (int)data->cbData;
    if (length > 0 && data->lpData[length - 1] == '\0')
    {
        length--;
    }
    fprintf(f, "%ld %.*s\n", (long)data->dwData, length, data->lpData);
    if (f == stdout)
    {
        fflush(f);
    }
    else
    {
        fclose(f);
    }
    return 1;
}

/* The screen's device context (gdi32.c answers for it); a window's is the screen's too, as there is one screen. */
EXPORT intptr_t GetDC(HWND hwnd)
{
    return hwnd == 0 || standin_window_of(hwnd) != NULL ? SCREEN_DC : 0;
}

EXPORT int32_t ReleaseDC(HWND hwnd, intptr_t hdc)
{
    return hdc == SCREEN_DC ? 1 : 0;
}

/* Only a layered window (WS_EX_LAYERED) takes the attributes; nothing here draws them, so none is kept. */
EXPORT BOOL SetLayeredWindowAttributes(HWND hwnd, uint32_t key, uint8_t alpha, uint32_t flags)
{
    window_t *w = standin_window_of(hwnd);
    return w != NULL && (w->ex_style & WS_EX_LAYERED);
}
