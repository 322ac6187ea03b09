/* Stand-in for the few user32.dll calls that the client makes and Mono does not serve. */
#include <stdint.h>
#include <stdlib.h>
#include <dlfcn.h>
#include <pthread.h>

/* GetWindowLong / SetWindowLong: keeps the value set for each window and index. */
#define SLOTS 64
static struct { intptr_t hwnd; int index; int value; } slots[SLOTS];
static int used;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static int find(intptr_t hwnd, int index, int add)
{
    for (int i = 0; i < used; i++)
        if (slots[i].hwnd == hwnd && slots[i].index == index)
            return i;
    if (!add || used == SLOTS)
        return -1;
    slots[used].hwnd = hwnd;
    slots[used].index = index;
    slots[used].value = 0;
    return used++;
}

int GetWindowLong(intptr_t hwnd, int index)
{
    pthread_mutex_lock(&lock);
    int i = find(hwnd, index, 0);
    int value = i < 0 ? 0 : slots[i].value;
    pthread_mutex_unlock(&lock);
    return value;
}

int SetWindowLong(intptr_t hwnd, int index, int value)
{
    pthread_mutex_lock(&lock);
    int i = find(hwnd, index, 1);
    int old = 0;
    if (i >= 0) {
        old = slots[i].value;
        slots[i].value = value;
    }
    pthread_mutex_unlock(&lock);
    return old;
}

/* GetIconInfo / CreateIconIndirect (CursorClient.CreateCursor). Under Mono an icon's handle is
   its libgdiplus bitmap and a window's cursor is an X cursor id. GetIconInfo describes the icon by
   that bitmap; CreateIconIndirect makes an X cursor of its pixels (black where dark, white where
   light, none where see-through) on a connection of its own to the same display, which X lets
   Mono's connection use. On any failure it returns 0: Mono then shows its default cursor. */
typedef struct { int fIcon, xHotspot, yHotspot; intptr_t hbmMask, hbmColor; } ICONINFO;
typedef struct { unsigned long pixel; unsigned short red, green, blue; char flags, pad; } XColor;

int GetIconInfo(intptr_t icon, ICONINFO *info)
{
    info->fIcon = 1;
    info->xHotspot = info->yHotspot = 0;
    info->hbmMask = info->hbmColor = icon;
    return icon != 0;
}

static void *sym(const char *lib, const char *name)
{
    void *h = dlopen(lib, RTLD_LAZY);
    return h ? dlsym(h, name) : NULL;
}

intptr_t CreateIconIndirect(const ICONINFO *info)
{
    static void *display;
    int (*width)(intptr_t, unsigned *) = sym("libgdiplus.so.0", "GdipGetImageWidth");
    int (*height)(intptr_t, unsigned *) = sym("libgdiplus.so.0", "GdipGetImageHeight");
    int (*pixel)(intptr_t, int, int, uint32_t *) = sym("libgdiplus.so.0", "GdipBitmapGetPixel");
    void *(*open)(const char *) = sym("libX11.so.6", "XOpenDisplay");
    unsigned long (*root)(void *) = sym("libX11.so.6", "XDefaultRootWindow");
    unsigned long (*bits)(void *, unsigned long, const char *, unsigned, unsigned) = sym("libX11.so.6", "XCreateBitmapFromData");
    unsigned long (*cursor)(void *, unsigned long, unsigned long, XColor *, XColor *, unsigned, unsigned) = sym("libX11.so.6", "XCreatePixmapCursor");
    int (*freePixmap)(void *, unsigned long) = sym("libX11.so.6", "XFreePixmap");
    int (*sync)(void *, int) = sym("libX11.so.6", "XSync");
    unsigned w, h;
    if (!width || !height || !pixel || !open || !root || !bits || !cursor || !freePixmap || !sync
        || width(info->hbmColor, &w) || height(info->hbmColor, &h))
        return 0;
    int stride = (w + 7) / 8;
    char *shape = calloc(stride * h, 1), *mask = calloc(stride * h, 1);
    for (unsigned y = 0; y < h; y++)
        for (unsigned x = 0; x < w; x++) {
            uint32_t argb = 0;
            pixel(info->hbmColor, x, y, &argb);
            int light = ((argb >> 16 & 255) + (argb >> 8 & 255) + (argb & 255)) >= 384;
            if (argb >> 24 >= 128)
                mask[y * stride + x / 8] |= 1 << x % 8;
            if (!light)
                shape[y * stride + x / 8] |= 1 << x % 8;
        }
    intptr_t made = 0;
    pthread_mutex_lock(&lock);
    if (!display)
        display = open(NULL);
    if (display) {
        XColor black = { 0, 0, 0, 0, 7, 0 }, white = { 0, 65535, 65535, 65535, 7, 0 };
        unsigned long source = bits(display, root(display), shape, w, h);
        unsigned long visible = bits(display, root(display), mask, w, h);
        made = cursor(display, source, visible, &black, &white, info->xHotspot, info->yHotspot);
        freePixmap(display, source);
        freePixmap(display, visible);
        /* Made on the server before Mono's connection names it. */
        sync(display, 0);
    }
    pthread_mutex_unlock(&lock);
    free(shape);
    free(mask);
    return made;
}
