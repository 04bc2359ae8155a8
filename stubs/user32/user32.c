// Stand-in for Windows' user32.dll: one desktop window (this program's) and its show state, plus
// which window is in the foreground. Mono maps "user32.dll" here through VH.dll.config.
#include <stdint.h>

#define OWN_WINDOW ((intptr_t)0x10010)

static intptr_t foreground = OWN_WINDOW;
static int visible = 1, iconic = 0;

intptr_t GetActiveWindow(void) { return OWN_WINDOW; }
intptr_t GetForegroundWindow(void) { return foreground; }
int SetForegroundWindow(intptr_t hwnd) { foreground = hwnd; return hwnd != 0; }
int IsWindowVisible(intptr_t hwnd) { return hwnd == OWN_WINDOW && visible; }
int IsIconic(intptr_t hwnd) { return hwnd == OWN_WINDOW && iconic; }

// Returns whether the window was visible before, as Windows does. Show commands (SW_*):
// HIDE 0, SHOWNORMAL 1, SHOWMINIMIZED 2, SHOWMAXIMIZED 3, SHOWNOACTIVATE 4, SHOW 5, MINIMIZE 6,
// SHOWMINNOACTIVE 7, SHOWNA 8, RESTORE 9, SHOWDEFAULT 10, FORCEMINIMIZE 11.
int ShowWindow(intptr_t hwnd, int cmd)
{
	if (hwnd != OWN_WINDOW) return 0;
	int was = visible;
	visible = cmd != 0;
	if (cmd == 2 || cmd == 6 || cmd == 7 || cmd == 11) iconic = 1;
	else if (cmd == 1 || cmd == 3 || cmd == 4 || cmd == 9 || cmd == 10) iconic = 0;
	return was;
}
