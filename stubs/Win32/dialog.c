/*
 * Stand-in for the user of the Windows file and folder dialogs (comdlg32, shell32): there is no screen to show a
 * dialog on, so each dialog takes the answer its user would give from a setting that a test or the user fills.
 *
 *   WIN32_DIALOG_ANSWERS  names a text file of answers, one a line: "open PATH", "save PATH", "folder PATH" or
 *                         "KIND cancel". A dialog takes the first line of its kind and removes it from the file, so
 *                         a test can queue several answers. Blank lines and lines starting with '#' are skipped.
 *   WIN32_OPEN_FILE, WIN32_SAVE_FILE, WIN32_FOLDER
 *                         the path chosen in every open, save or folder dialog when the file has no line for it.
 *
 * With neither set, the user cancels the dialog.
 */
#define _GNU_SOURCE
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#include "win32.h"

static const char *kind_names[] = {"open", "save", "folder"};
static const char *kind_variables[] = {"WIN32_OPEN_FILE", "WIN32_SAVE_FILE", "WIN32_FOLDER"};

static void trim_end(char *s)
{
    size_t n = strlen(s);
    while (n > 0 && (s[n - 1] == '\n' || s[n - 1] == '\r' || s[n - 1] == ' ' || s[n - 1] == '\t'))
    {
        s[--n] = '\0';
    }
}

/* Takes the first line of this kind out of the answers file; 1 when one was found (answer holds its path, or is
   empty for "cancel"), 0 when the file has none. */
static int take_from_file(const char *file, dialog_kind kind, char *answer, size_t size)
{
    FILE *f = fopen(file, "rb");
    if (f == NULL)
    {
        return 0;
    }
    char *rest = NULL;
    size_t rest_size = 0;
    FILE *out = open_memstream(&rest, &rest_size);
    char *line = NULL;
    size_t line_size = 0;
    int found = 0;
    size_t name_length = strlen(kind_names[kind]);
    while (getline(&line, &line_size, f) != -1)
    {
        char *text = line;
        while (*text == ' ' || *text == '\t')
        {
            text++;
        }
        if (!found && strncmp(text, kind_names[kind], name_length) == 0 &&
            (text[name_length] == ' ' || text[name_length] == '\t'))
        {
            char *path = text + name_length;
            while (*path == ' ' || *path == '\t')
            {
                path++;
            }
            trim_end(path);
            snprintf(answer, size, "%s", strcmp(path, "cancel") == 0 ? "" : path);
            found = 1;
            continue;
        }
        fputs(line, out);
    }
    free(line);
    fclose(f);
    fclose(out);
    if (found)
    {
        f = fopen(file, "wb");
        if (f != NULL)
        {
            fwrite(rest, 1, rest_size, f);
            fclose(f);
        }
    }
    free(rest);
    return found;
}

int dialog_answer(dialog_kind kind, char *answer, size_t size)
{
    answer[0] = '\0';
    const char *file = getenv("WIN32_DIALOG_ANSWERS");
    if (file == NULL || file[0] == '\0' || !take_from_file(file, kind, answer, size))
    {
        const char *value = getenv(kind_variables[kind]);
        snprintf(answer, size, "%s", value != NULL ? value : "");
    }
    fprintf(stderr, "[win32 stand-in] %s dialog: %s\n", kind_names[kind], answer[0] != '\0' ? answer : "cancelled");
    return answer[0] != '\0';
}
