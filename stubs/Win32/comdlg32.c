/*
 * Stand-in for comdlg32.dll (not the real one): the open and save file dialogs. No dialog is shown; the file is the
 * one the dialog's user picks, read from the setting described in dialog.c, and the result goes into the caller's
 * OPENFILENAME as Windows puts it there. With no answer the user cancels and the call returns FALSE.
 */
#include <stdio.h>
#include <string.h>
#include <sys/stat.h>

#include "win32.h"

#define OFN_PATHMUSTEXIST 0x00000800
#define OFN_FILEMUSTEXIST 0x00001000

/* OPENFILENAME as the project's OpenFileName class lays it out (strings in the program's ANSI marshalling). */
typedef struct
{
    uint32_t lStructSize;
    HWND hwndOwner;
    intptr_t hInstance;
    const char *lpstrFilter;
    char *lpstrCustomFilter;
    uint32_t nMaxCustFilter;
    uint32_t nFilterIndex;
    char *lpstrFile;
    uint32_t nMaxFile;
    char *lpstrFileTitle;
    uint32_t nMaxFileTitle;
    const char *lpstrInitialDir;
    const char *lpstrTitle;
    uint32_t Flags;
    uint16_t nFileOffset;
    uint16_t nFileExtension;
    const char *lpstrDefExt;
    intptr_t lCustData;
    intptr_t lpfnHook;
    const char *lpTemplateName;
    intptr_t pvReserved;
    uint32_t dwReserved;
    uint32_t FlagsEx;
} OPENFILENAME;

static int is_file(const char *path)
{
    struct stat st;
    return stat(path, &st) == 0 && S_ISREG(st.st_mode);
}

static int is_dir(const char *path)
{
    struct stat st;
    return stat(path, &st) == 0 && S_ISDIR(st.st_mode);
}

static size_t name_offset(const char *path)
{
    const char *slash = strrchr(path, '/');
    const char *backslash = strrchr(path, '\\');
    const char *last = slash > backslash ? slash : backslash;
    return last != NULL ? (size_t)(last - path + 1) : 0;
}

/* The folder part of the path must exist ("" or "." for a bare name). */
static int folder_exists(const char *path, size_t offset)
{
    char folder[4096];
    if (offset == 0)
    {
        return 1;
    }
    snprintf(folder, sizeof(folder), "%.*s", (int)offset, path);
    return is_dir(folder);
}

static BOOL file_dialog(OPENFILENAME *ofn, dialog_kind kind)
{
    char path[4096];
    if (ofn == NULL || !dialog_answer(kind, path, sizeof(path)))
    {
        return FALSE;
    }
    size_t offset = name_offset(path);
    /* Save: a name typed without an extension gets the default one, as the dialog adds it. */
    if (kind == DIALOG_SAVE && ofn->lpstrDefExt != NULL && ofn->lpstrDefExt[0] != '\0' &&
        strchr(path + offset, '.') == NULL && strlen(path) + strlen(ofn->lpstrDefExt) + 2 < sizeof(path))
    {
        strcat(path, ".");
        strcat(path, ofn->lpstrDefExt);
    }
    /* The dialog does not let its user confirm a file or folder that is not there when the flags ask for it. */
    if ((kind == DIALOG_OPEN && (ofn->Flags & OFN_FILEMUSTEXIST) && !is_file(path)) ||
        ((ofn->Flags & OFN_PATHMUSTEXIST) && !folder_exists(path, offset)))
    {
        fprintf(stderr, "[win32 stand-in] %s is not there: the dialog is cancelled\n", path);
        return FALSE;
    }
    size_t length = strlen(path);
    if (ofn->lpstrFile == NULL || length + 1 > ofn->nMaxFile)
    {
        /* The caller's buffer cannot hold the path. */
        return FALSE;
    }
    memcpy(ofn->lpstrFile, path, length + 1);
    if (ofn->lpstrFileTitle != NULL && ofn->nMaxFileTitle > 0)
    {
        snprintf(ofn->lpstrFileTitle, ofn->nMaxFileTitle, "%s", path + offset);
    }
    return TRUE;
}

EXPORT BOOL GetOpenFileName(OPENFILENAME *ofn)
{
    return file_dialog(ofn, DIALOG_OPEN);
}

EXPORT BOOL GetSaveFileName(OPENFILENAME *ofn)
{
    return file_dialog(ofn, DIALOG_SAVE);
}
