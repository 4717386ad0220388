/*
 * Stand-in for the keyboard part of user32.dll (not the real one): the state of every key and the low-level keyboard
 * hooks (WH_KEYBOARD_LL) that programs install. The keyboard itself is the Player's `key` command, which hands each
 * key to standin_keyboard_input, down then up, as Windows gets them from the device: the installed hooks are called
 * first (the newest first, each passing on with CallNextHookEx), then the key state that GetAsyncKeyState reads is
 * updated, unless a hook swallowed the key.
 */
#include <stdint.h>
#include <stdlib.h>

#include "win32.h"

#define WH_KEYBOARD_LL 13
#define HC_ACTION 0
#define WM_KEYDOWN 0x0100
#define WM_KEYUP 0x0101
#define VK_SHIFT 0x10
#define VK_CONTROL 0x11
#define VK_MENU 0x12
#define VK_LSHIFT 0xA0

/* The event a hook gets: the hooks read only the key code, its first field. */
typedef struct
{
    uint32_t vkCode;
} KBDLLHOOKSTRUCT;

typedef intptr_t (*HOOKPROC)(int32_t code, uintptr_t wparam, intptr_t lparam);

typedef struct hook
{
    HOOKPROC proc;
    struct hook *next; /* the one installed before it */
} hook_t;

static hook_t *hooks; /* the newest first */
static BOOL key_down[256];
static BOOL key_pressed[256]; /* pressed since the last GetAsyncKeyState for it */

/* Only the low-level keyboard hook, for all threads (thread 0), is here. The handle is the hook itself. */
EXPORT intptr_t SetWindowsHookEx(int32_t id, HOOKPROC proc, intptr_t module, uint32_t thread)
{
    if (id != WH_KEYBOARD_LL || proc == NULL || thread != 0)
    {
        return 0;
    }
    hook_t *h = malloc(sizeof(hook_t));
    if (h == NULL)
    {
        return 0;
    }
    h->proc = proc;
    h->next = hooks;
    hooks = h;
    return (intptr_t)h;
}

EXPORT BOOL UnhookWindowsHookEx(intptr_t handle)
{
    for (hook_t **p = &hooks; *p != NULL; p = &(*p)->next)
    {
        if ((intptr_t)*p == handle)
        {
            hook_t *h = *p;
            *p = h->next;
            free(h);
            return TRUE;
        }
    }
    return FALSE;
}

/* Passes the event on to the hook installed before this one; the last one's answer is 0 (let the key through). */
EXPORT intptr_t CallNextHookEx(intptr_t handle, int32_t code, uintptr_t wparam, intptr_t lparam)
{
    hook_t *h = hooks;
    while (h != NULL && (intptr_t)h != handle)
    {
        h = h->next;
    }
    if (h == NULL || h->next == NULL)
    {
        return 0;
    }
    return h->next->proc(code, wparam, lparam);
}

/* The common Shift, Ctrl and Alt codes are down while their left or right key is. */
static BOOL is_down(int32_t vk)
{
    switch (vk)
    {
    case VK_SHIFT:
    case VK_CONTROL:
    case VK_MENU:
    {
        int32_t left = VK_LSHIFT + (vk - VK_SHIFT) * 2;
        return key_down[vk] || key_down[left] || key_down[left + 1];
    }
    default:
        return vk >= 0 && vk < 256 && key_down[vk];
    }
}

/* The high bit: down now; the low bit: pressed since the last call for this key. */
EXPORT int16_t GetAsyncKeyState(int32_t vk)
{
    if (vk < 0 || vk >= 256)
    {
        return 0;
    }
    int16_t state = (int16_t)((is_down(vk) ? 0x8000 : 0) | (key_pressed[vk] ? 1 : 0));
    key_pressed[vk] = FALSE;
    return state;
}

/* The keyboard: one key (a virtual-key code) goes down or up. Returns 1 when a hook swallowed it (the program does
   not get it), else 0. */
EXPORT int32_t standin_keyboard_input(uint32_t vk, BOOL down)
{
    vk &= 0xFF;
    KBDLLHOOKSTRUCT info = {.vkCode = vk};
    uintptr_t message = down ? WM_KEYDOWN : WM_KEYUP;
    if (hooks != NULL && hooks->proc(HC_ACTION, message, (intptr_t)&info) != 0)
    {
        return 1;
    }
    if (down && !key_down[vk])
    {
        key_pressed[vk] = TRUE;
    }
    key_down[vk] = down;
    return 0;
}
