/* Stand-in for the three Kernel32.dll and Shell32.dll calls of IconFromRegistry, for Mono on
 * Linux, where those libraries do not exist. The build makes libshell32stub.so from this file and
 * App.config maps both names to it. An "icon" here is a libgdiplus bitmap, which Mono's
 * Icon.FromHandle takes as its handle. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef struct { uint32_t version; void *callback; int suppressThread; int suppressCodecs; } GdiplusStartupInput;

extern int GdiplusStartup(uintptr_t *token, const GdiplusStartupInput *input, void *output);
extern int GdipCreateBitmapFromFile(const uint16_t *fileName, void **bitmap);
extern int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, void *scan0, void **bitmap);
extern int GdipDisposeImage(void *image);

#define GdiplusNotInitialized 18
#define PixelFormat32bppARGB 0x26200A

int GetModuleHandle(const char *moduleName)
{
    return 0;
}

/* The file's own image where libgdiplus can load it, else a blank 16x16 one; the index is not
 * used, as these files hold a single image. */
void *ExtractIcon(int instance, const char *fileName, int iconIndex)
{
    void *bitmap = NULL;
    size_t i, length = strlen(fileName);
    uint16_t *wideName = calloc(length + 1, sizeof(uint16_t));

    for (i = 0; i < length; i++)
        wideName[i] = (unsigned char)fileName[i];
    if (GdipCreateBitmapFromFile(wideName, &bitmap) == GdiplusNotInitialized) {
        GdiplusStartupInput input = { 1, NULL, 0, 0 };
        uintptr_t token;
        GdiplusStartup(&token, &input, NULL);
        GdipCreateBitmapFromFile(wideName, &bitmap);
    }
    free(wideName);
    if (bitmap == NULL)
        GdipCreateBitmapFromScan0(16, 16, 0, PixelFormat32bppARGB, NULL, &bitmap);
    return bitmap;
}

int DestroyIcon(void *icon)
{
    return GdipDisposeImage(icon) == 0;
}
