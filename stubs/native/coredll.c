/* Stand-in for the phone's coredll.dll: the entry points the app calls, answered from this
 * machine. Device contexts are libgdiplus GpGraphics pointers (an int backend, then the cairo_t);
 * windows are those of the X server on $DISPLAY. */
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <unistd.h>
#include <cairo.h>
#include <X11/Xlib.h>
#include <X11/Xatom.h>

typedef struct { int backend; cairo_t *ct; } GpGraphicsHead;

/* Copies the source rectangle of one device context onto the other. */
int BitBlt(void *hdc, int x, int y, int w, int h, void *hdcSrc, int xSrc, int ySrc, uint32_t rop)
{
	if (!hdc || !hdcSrc)
		return 0;
	cairo_t *d = ((GpGraphicsHead *)hdc)->ct, *s = ((GpGraphicsHead *)hdcSrc)->ct;
	cairo_surface_t *src = cairo_get_target(s);
	cairo_surface_flush(src);
	cairo_save(d);
	cairo_identity_matrix(d);
	cairo_rectangle(d, x, y, w, h);
	cairo_clip(d);
	cairo_set_source_surface(d, src, x - xSrc, y - ySrc);
	cairo_set_operator(d, CAIRO_OPERATOR_SOURCE);
	cairo_paint(d);
	cairo_restore(d);
	cairo_surface_flush(cairo_get_target(d));
	return 1;
}

static Display *display(void)
{
	static Display *dpy;
	if (!dpy) {
		XInitThreads();
		dpy = XOpenDisplay(NULL);
	}
	return dpy;
}

static int viewable(Display *dpy, Window w)
{
	XWindowAttributes a;
	return XGetWindowAttributes(dpy, w, &a) && a.map_state == IsViewable;
}

/* The top-level windows, bottom first; the caller frees the list with XFree. */
static Window *toplevels(Display *dpy, unsigned int *n)
{
	Window root, parent, *children = NULL;
	if (!XQueryTree(dpy, DefaultRootWindow(dpy), &root, &parent, &children, n))
		*n = 0;
	return children;
}

/* With no window manager the topmost mapped top-level window is the foreground one; the
 * window handle a form gives out is its first child. */
uintptr_t GetForegroundWindow(void)
{
	Display *dpy = display();
	unsigned int n, m;
	uintptr_t found = 0;
	if (!dpy)
		return 0;
	Window *top = toplevels(dpy, &n);
	for (int i = (int)n - 1; i >= 0 && !found; i--) {
		if (!viewable(dpy, top[i]))
			continue;
		Window root, parent, *children = NULL;
		found = top[i];
		if (XQueryTree(dpy, top[i], &root, &parent, &children, &m) && m > 0)
			found = children[0];
		if (children)
			XFree(children);
	}
	if (top)
		XFree(top);
	return found;
}

typedef int (*EnumWindowsProc)(uintptr_t hwnd, intptr_t lParam);

int EnumWindows(EnumWindowsProc proc, intptr_t lParam)
{
	Display *dpy = display();
	unsigned int n;
	if (!dpy)
		return 0;
	Window *top = toplevels(dpy, &n);
	for (int i = (int)n - 1; i >= 0; i--)
		if (!proc(top[i], lParam))
			break;
	if (top)
		XFree(top);
	return 1;
}

int IsWindowVisible(uintptr_t hwnd)
{
	Display *dpy = display();
	return dpy && viewable(dpy, hwnd);
}

/* The title as UTF-16, at most max-1 characters and a terminating zero; returns its length. */
int GetWindowText(uintptr_t hwnd, uint16_t *buf, int max)
{
	Display *dpy = display();
	char *name = NULL;
	int len = 0;
	if (!dpy || max <= 0 || !XFetchName(dpy, hwnd, &name) || !name)
		return 0;
	for (unsigned char *p = (unsigned char *)name; *p && len < max - 1; len++) {
		uint32_t c = *p++;
		if (c >= 0xC0) {
			int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : 1;
			c &= 0x3F >> more;
			while (more-- && (*p & 0xC0) == 0x80)
				c = (c << 6) | (*p++ & 0x3F);
		}
		buf[len] = c > 0xFFFF ? '?' : (uint16_t)c;
	}
	buf[len] = 0;
	XFree(name);
	return len;
}

/* The process owning a window, from the _NET_WM_PID of the window or its top-level parent. */
uint32_t GetWindowThreadProcessId(uintptr_t hwnd, uint32_t *pid)
{
	Display *dpy = display();
	Atom atom, type;
	int format;
	unsigned long count, after;
	unsigned char *data = NULL;
	*pid = 0;
	if (!dpy)
		return 0;
	atom = XInternAtom(dpy, "_NET_WM_PID", False);
	for (Window w = hwnd; w && !*pid; ) {
		Window root, parent, *children = NULL;
		unsigned int n;
		if (XGetWindowProperty(dpy, w, atom, 0, 1, False, XA_CARDINAL, &type, &format, &count, &after, &data) == Success && data) {
			if (count)
				*pid = *(uint32_t *)data;
			XFree(data);
			data = NULL;
		}
		if (!XQueryTree(dpy, w, &root, &parent, &children, &n))
			break;
		if (children)
			XFree(children);
		w = parent == root ? 0 : parent;
	}
	return *pid ? 1 : 0;
}

/* The length of a PCM .wav file in milliseconds, 0 for anything else. */
unsigned wav_ms(const char *file)
{
	char path[1024], id[4];
	uint32_t size, byterate = 0;
	unsigned ms = 0;
	snprintf(path, sizeof path, "%s", file);
	for (char *p = path; *p; p++)
		if (*p == '\\')
			*p = '/';
	FILE *f = fopen(path, "rb");
	if (!f)
		return 0;
	if (fread(id, 1, 4, f) == 4 && !memcmp(id, "RIFF", 4) && fseek(f, 12, SEEK_SET) == 0)
		while (fread(id, 1, 4, f) == 4 && fread(&size, 4, 1, f) == 1) {
			if (!memcmp(id, "fmt ", 4)) {
				uint32_t fmt[2];
				if (fread(fmt, 4, 2, f) != 2)
					break;
				byterate = fmt[1];
				fseek(f, size - 8, SEEK_CUR);
			} else if (!memcmp(id, "data", 4)) {
				if (byterate)
					ms = (unsigned)((uint64_t)size * 1000 / byterate);
				break;
			} else
				fseek(f, size, SEEK_CUR);
		}
	fclose(f);
	return ms;
}

/* There is no speaker: the call takes as long as the sound would. */
int PlaySound(const char *sound, void *module, int flags)
{
	unsigned ms = sound ? wav_ms(sound) : 0;
	usleep(ms * 1000);
	return ms > 0;
}

/* A Linux file holds no icon. */
int ExtractIconEx(const char *file, int index, void **large, void **small, uint32_t n)
{
	return 0;
}

int DestroyIcon(void *icon)
{
	return 1;
}
