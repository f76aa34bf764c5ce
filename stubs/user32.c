/*
 * Stand-in for Windows' user32 MessageBox, which this machine lacks. Instead of a dialog it prints
 * the caption and the text to standard error and answers IDOK, as a user pressing OK would.
 * stubs/user32.targets builds it with gcc as libuser32.dll.so, a name .NET tries for
 * DllImport("user32.dll") on Linux.
 */
#include <stdio.h>

#define IDOK 1

int MessageBox(void *owner, const char *text, const char *caption, unsigned int type)
{
    (void)owner;
    (void)type;
    fprintf(stderr, "[%s] %s\n", caption, text);
    return IDOK;
}
