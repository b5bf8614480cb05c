/* A stand-in for the Windows user32 library, not the real thing: Mono has no windows to find or
 * show, so FindWindow finds none and the other calls do nothing. Built as libuser32.so (and
 * libUser32.so, since DllImport("User32") is looked up case-sensitively) next to the programs
 * that call it; see user32.targets. */
#include <stddef.h>

void *FindWindow(const char *className, const char *windowName) { return NULL; }
void *FindWindowEx(void *parent, void *childAfter, const char *className, const char *windowName) { return NULL; }
int ShowWindow(void *window, int command) { return 0; }
void *SetActiveWindow(void *window) { return NULL; }
int SendMessage(void *window, int message, void *wParam, void *lParam) { return 0; }
