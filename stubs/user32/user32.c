/*
 * Stand-in for user32 (Windows): the main window calls GetSystemMenu and DeleteMenu to grey
 * its close box while it works. X11 has no such system menu, so these change nothing.
 */
int GetSystemMenu(void *hWnd, int bRevert)
{
    return 0;
}

int DeleteMenu(int hMenu, int uPosition, int uFlags)
{
    return 0;
}
