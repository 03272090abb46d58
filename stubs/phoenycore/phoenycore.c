/*
 * Stand-in for LIBPHOENYCORE.dll, the maker's native live-wallpaper player, which can't be had here.
 * Built with gcc as libLIBPHOENYCORE.so, the file Mono loads for LIBPHOENYCORE.dll:
 *     gcc -shared -fPIC -o libLIBPHOENYCORE.so phoenycore.c
 * It keeps the player's state (file playing, volume step, desktop hidden) and prints each change
 * on stderr; it does not decode or render the video.
 */
#include <iconv.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>

#define MAX_VOLUME 10

static int initialized;
static char playing[4096];
static int volume = MAX_VOLUME / 2;
static int desktopHidden;

int fnlibphoenycore(void)
{
    initialized = 1;
    fprintf(stderr, "phoenycore: initialized\n");
    return 0;
}

/* The path arrives as UTF-16, as LPWStr marshals it. */
int startplay(const uint16_t *path)
{
    char utf8[sizeof(playing)] = { 0 };
    size_t length = 0;
    while (path[length])
    {
        length++;
    }

    char *in = (char *)path;
    char *out = utf8;
    size_t inLeft = length * 2;
    size_t outLeft = sizeof(utf8) - 1;
    iconv_t converter = iconv_open("UTF-8", "UTF-16LE");
    size_t converted = iconv(converter, &in, &inLeft, &out, &outLeft);
    iconv_close(converter);

    FILE *file = converted == (size_t)-1 ? NULL : fopen(utf8, "rb");
    if (file == NULL)
    {
        fprintf(stderr, "phoenycore: cannot open %s\n", utf8);
        return 1;
    }
    fclose(file);
    strcpy(playing, utf8);
    fprintf(stderr, "phoenycore: playing %s\n", playing);
    return 0;
}

int stopplay(void)
{
    if (playing[0])
    {
        fprintf(stderr, "phoenycore: stopped %s\n", playing);
        playing[0] = '\0';
    }
    return 0;
}

void upvolume(void)
{
    if (volume < MAX_VOLUME)
    {
        volume++;
    }
    fprintf(stderr, "phoenycore: volume %d/%d\n", volume, MAX_VOLUME);
}

void downvolume(void)
{
    if (volume > 0)
    {
        volume--;
    }
    fprintf(stderr, "phoenycore: volume %d/%d\n", volume, MAX_VOLUME);
}

void hidedesktop(void)
{
    desktopHidden = !desktopHidden;
    fprintf(stderr, "phoenycore: desktop %s\n", desktopHidden ? "hidden" : "shown");
}

void close(void)
{
    stopplay();
    initialized = 0;
    fprintf(stderr, "phoenycore: closed\n");
}
