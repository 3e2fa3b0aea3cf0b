/* Stand-in for GetFocus of Windows' user32.dll, which 018's MainModalForm.GetFocusedControl calls when
 * a Fastec camera starts reconfiguring (the pane notes the focused control to give the focus back
 * afterwards). Under Mono the keyboard focus among Windows Forms controls is kept by Mono's own
 * driver, out of reach of a native library, so GetFocus reports that no window of the calling thread
 * has the focus (NULL), as Windows does then. */
#include <stddef.h>

void *GetFocus(void)
{
    return NULL;
}
