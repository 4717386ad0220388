/*
 * Stand-in for comdlg32.dll (not the real one): there is no desktop to show a file dialog on, so each dialog is
 * closed at once as by a user who cancels it: FALSE, and the structure's file name is left as it was.
 */
#include "win32.h"

EXPORT BOOL GetOpenFileName(void *open_file_name)
{
    return FALSE;
}

EXPORT BOOL GetSaveFileName(void *open_file_name)
{
    return FALSE;
}
