/*
 * Stand-in for shell32.dll (not the real one): the folder browser and the item lists (PIDLs) it hands back. No
 * dialog is shown; the folder is the one the dialog's user picks, read from the setting described in dialog.c.
 *
 * An item list here is the shell's shape with one item that holds the file system path: a 16-bit size, a marker
 * and the path, then the 16-bit zero that ends the list. It comes from the task allocator (malloc, what Mono's
 * Marshal.FreeCoTaskMem frees). Paths come back in the ANSI code page of the Chinese Windows the program is
 * made for (936, GBK), as the ANSI functions give them; a path that code page cannot hold comes back as it is.
 */
#define _GNU_SOURCE
#include <errno.h>
#include <iconv.h>
#include <malloc.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#include "win32.h"

#define MAX_PATH 260
#define S_OK 0
#define E_NOINTERFACE ((int32_t)0x80004002)
#define E_INVALIDARG ((int32_t)0x80070057)
#define E_POINTER ((int32_t)0x80004003)

static const char pidl_marker[4] = {'P', 'A', 'T', 'H'};

/* A new item list for the path. */
static void *pidl_from_path(const char *path)
{
    size_t length = strlen(path) + 1;
    size_t item = 2 + sizeof(pidl_marker) + length;
    if (item > 0xFFFF)
    {
        return NULL;
    }
    unsigned char *pidl = malloc(item + 2);
    if (pidl == NULL)
    {
        return NULL;
    }
    uint16_t cb = (uint16_t)item;
    memcpy(pidl, &cb, 2);
    memcpy(pidl + 2, pidl_marker, sizeof(pidl_marker));
    memcpy(pidl + 2 + sizeof(pidl_marker), path, length);
    memset(pidl + item, 0, 2);
    return pidl;
}

/* The path of an item list made here, or NULL. */
static const char *path_of_pidl(const void *pidl)
{
    const unsigned char *p = pidl;
    if (p == NULL)
    {
        return NULL;
    }
    uint16_t cb;
    memcpy(&cb, p, 2);
    if (cb < 2 + sizeof(pidl_marker) + 1 || memcmp(p + 2, pidl_marker, sizeof(pidl_marker)) != 0)
    {
        return NULL;
    }
    return (const char *)p + 2 + sizeof(pidl_marker);
}

/* Copies text into the caller's buffer of size bytes in code page 936; falls back to the text as it is. */
static void copy_ansi(char *buffer, size_t size, const char *text)
{
    if (size == 0)
    {
        return;
    }
    iconv_t cd = iconv_open("GBK", "UTF-8");
    if (cd != (iconv_t)-1)
    {
        char *in = (char *)text;
        size_t in_left = strlen(text);
        char *out = buffer;
        size_t out_left = size - 1;
        size_t result = iconv(cd, &in, &in_left, &out, &out_left);
        iconv_close(cd);
        if (result != (size_t)-1 && in_left == 0)
        {
            *out = '\0';
            return;
        }
    }
    snprintf(buffer, size, "%s", text);
}

/* BROWSEINFO as the project lays it out. */
typedef struct
{
    HWND hwndOwner;
    void *pidlRoot;
    char *pszDisplayName;
    const char *lpszTitle;
    uint32_t ulFlags;
    intptr_t lpfn;
    intptr_t lParam;
    int32_t iImage;
} BROWSEINFO;

/* The folder the user picks: a folder that is there (the browser lists no other), or NULL when the user cancels.
   The folder's name goes into pszDisplayName (a buffer of MAX_PATH). */
EXPORT void *SHBrowseForFolder(BROWSEINFO *bi)
{
    char path[4096];
    struct stat st;
    if (bi == NULL || !dialog_answer(DIALOG_FOLDER, path, sizeof(path)))
    {
        return NULL;
    }
    size_t length = strlen(path);
    while (length > 1 && (path[length - 1] == '/' || path[length - 1] == '\\'))
    {
        path[--length] = '\0';
    }
    if (stat(path, &st) != 0 || !S_ISDIR(st.st_mode))
    {
        fprintf(stderr, "[win32 stand-in] folder %s is not there: the dialog is cancelled\n", path);
        return NULL;
    }
    if (bi->pszDisplayName != NULL)
    {
        const char *slash = strrchr(path, '/');
        copy_ansi(bi->pszDisplayName, MAX_PATH, slash != NULL && slash[1] != '\0' ? slash + 1 : path);
    }
    bi->iImage = 0;
    return pidl_from_path(path);
}

/* Writes the item's file system path (MAX_PATH bytes at most); 0 for an item with no path. */
EXPORT BOOL SHGetPathFromIDList(const void *pidl, char *path)
{
    const char *p = path_of_pidl(pidl);
    if (path == NULL)
    {
        return FALSE;
    }
    if (p == NULL)
    {
        path[0] = '\0';
        return FALSE;
    }
    copy_ansi(path, MAX_PATH, p);
    return TRUE;
}

/* The special folders by their CSIDL, under the user's home folder. */
EXPORT int32_t SHGetSpecialFolderLocation(HWND owner, int32_t folder, void **pidl)
{
    static const struct
    {
        int32_t csidl;
        const char *under_home;
    } folders[] = {
        {0x0000, "Desktop"},       /* CSIDL_DESKTOP */
        {0x0005, "Documents"},     /* CSIDL_PERSONAL */
        {0x000d, "Music"},         /* CSIDL_MYMUSIC */
        {0x000e, "Videos"},        /* CSIDL_MYVIDEO */
        {0x0010, "Desktop"},       /* CSIDL_DESKTOPDIRECTORY */
        {0x001a, ".config"},       /* CSIDL_APPDATA */
        {0x001c, ".local/share"},  /* CSIDL_LOCAL_APPDATA */
        {0x0027, "Pictures"},      /* CSIDL_MYPICTURES */
        {0x0028, ""},              /* CSIDL_PROFILE */
    };
    if (pidl == NULL)
    {
        return E_POINTER;
    }
    *pidl = NULL;
    const char *home = getenv("HOME");
    for (size_t i = 0; i < sizeof(folders) / sizeof(folders[0]); i++)
    {
        if (folders[i].csidl == folder && home != NULL)
        {
            char path[4096];
            snprintf(path, sizeof(path), "%s%s%s", home, folders[i].under_home[0] != '\0' ? "/" : "",
                     folders[i].under_home);
            *pidl = pidl_from_path(path);
            return *pidl != NULL ? S_OK : E_INVALIDARG;
        }
    }
    return E_INVALIDARG;
}

/* The shell's allocator, IMalloc: the task allocator, which here is malloc. */
typedef struct malloc_object malloc_object;
typedef struct
{
    int32_t (*QueryInterface)(malloc_object *self, const uint8_t *iid, void **object);
    uint32_t (*AddRef)(malloc_object *self);
    uint32_t (*Release)(malloc_object *self);
    void *(*Alloc)(malloc_object *self, size_t size);
    void *(*Realloc)(malloc_object *self, void *p, size_t size);
    void (*Free)(malloc_object *self, void *p);
    size_t (*GetSize)(malloc_object *self, void *p);
    int32_t (*DidAlloc)(malloc_object *self, void *p);
    void (*HeapMinimize)(malloc_object *self);
} malloc_vtable;
struct malloc_object
{
    const malloc_vtable *vtable;
};

/* IUnknown {00000000-0000-0000-C000-000000000046} and IMalloc {00000002-...}, as GUIDs lie in memory. */
static int is_iid(const uint8_t *iid, uint8_t first)
{
    static const uint8_t tail[12] = {0, 0, 0, 0, 0xC0, 0, 0, 0, 0, 0, 0, 0x46};
    return iid[0] == first && iid[1] == 0 && iid[2] == 0 && iid[3] == 0 && memcmp(iid + 4, tail, 12) == 0;
}

static int32_t malloc_query_interface(malloc_object *self, const uint8_t *iid, void **object)
{
    if (object == NULL)
    {
        return E_POINTER;
    }
    if (iid != NULL && (is_iid(iid, 0) || is_iid(iid, 2)))
    {
        *object = self;
        return S_OK;
    }
    *object = NULL;
    return E_NOINTERFACE;
}

/* The shell's allocator lives as long as the process: counting its references changes nothing. */
static uint32_t malloc_add_ref(malloc_object *self)
{
    return 1;
}

static uint32_t malloc_release(malloc_object *self)
{
    return 1;
}

static void *malloc_alloc(malloc_object *self, size_t size)
{
    return malloc(size);
}

static void *malloc_realloc(malloc_object *self, void *p, size_t size)
{
    return realloc(p, size);
}

static void malloc_free(malloc_object *self, void *p)
{
    free(p);
}

static size_t malloc_get_size(malloc_object *self, void *p)
{
    return p != NULL ? malloc_usable_size(p) : (size_t)-1;
}

/* -1: this allocator cannot tell whether it made a block. */
static int32_t malloc_did_alloc(malloc_object *self, void *p)
{
    return p != NULL ? -1 : 0;
}

static void malloc_heap_minimize(malloc_object *self)
{
    malloc_trim(0);
}

static const malloc_vtable shell_malloc_vtable = {
    malloc_query_interface, malloc_add_ref, malloc_release,  malloc_alloc,        malloc_realloc,
    malloc_free,            malloc_get_size, malloc_did_alloc, malloc_heap_minimize,
};
static malloc_object shell_malloc = {&shell_malloc_vtable};

EXPORT int32_t SHGetMalloc(malloc_object **malloc_out)
{
    if (malloc_out == NULL)
    {
        return E_INVALIDARG;
    }
    *malloc_out = &shell_malloc;
    return S_OK;
}
