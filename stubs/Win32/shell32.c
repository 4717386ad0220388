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
#include <iconv.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#include "win32.h"

#define MAX_PATH 260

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
