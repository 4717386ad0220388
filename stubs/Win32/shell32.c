/*
 * Stand-in for shell32.dll (not the real one): there is no shell here, so the folder browser is closed at once
 * as by a user who cancels it, an empty item list has no path, and the shell's allocator and special folders
 * are not available (E_FAIL).
 */
#include <stddef.h>

#include "win32.h"

EXPORT HRESULT SHGetMalloc(void **malloc)
{
    if (malloc != NULL)
    {
        *malloc = NULL;
    }
    return E_FAIL;
}

EXPORT HRESULT SHGetSpecialFolderLocation(HWND owner, int32_t folder, void **item_list)
{
    if (item_list != NULL)
    {
        *item_list = NULL;
    }
    return E_FAIL;
}

/* Returns the chosen folder's item list; NULL when the user cancels. */
EXPORT void *SHBrowseForFolder(void *browse_info)
{
    return NULL;
}

/* The only item lists here are the NULL ones of a cancelled browser, which have no path. */
EXPORT BOOL SHGetPathFromIDList(const void *item_list, char *path)
{
    if (path != NULL)
    {
        path[0] = '\0';
    }
    return FALSE;
}
