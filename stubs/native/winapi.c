/*
 * Stand-in for the two Windows functions that the DASY controls call through P/Invoke, for
 * running under Mono on a machine without Windows. It is built twice by src/DASY.csproj: as
 * libuxtheme.so (SetWindowTheme, called by MyTreeView and MyListView) and as libuser32.so
 * (SendMessage, called by CommandLink.Note). Visual themes and native command link notes do not
 * exist there, so both calls do nothing and return 0.
 */

int SetWindowTheme(void *hwnd, const void *subAppName, const void *subIdList)
{
    return 0;
}

void *SendMessage(void *hwnd, unsigned int msg, void *wParam, const void *lParam)
{
    return 0;
}
