/* Stand-in for user32.dll's MessageBox, which does not exist here: prints "caption: text" and answers IDOK. */
#include <stdio.h>

int MessageBox(int hwnd, const char *text, const char *caption, int type)
{
    printf("%s: %s\n", caption, text);
    fflush(stdout);
    return 1;
}
