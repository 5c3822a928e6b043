/* Stand-in for the phone's coredll.dll: the five functions that iSecretary calls. The keys and the
   icon go to the stand-in device, which registers them when its first SystemState is made. */
#include <stdio.h>
#include <string.h>
#include <sys/stat.h>

typedef void (*key_handler)(unsigned char vk, unsigned char scan, int flags, int extra);

static key_handler keys;
static void *application_icon;
static char startup_folder[1024];

void device_register(key_handler handler, void *icon, const char *startup)
{
    keys = handler;
    application_icon = icon;
    strncpy(startup_folder, startup, sizeof startup_folder - 1);
}

void keybd_event(unsigned char vk, unsigned char scan, int flags, int extra)
{
    if (keys) keys(vk, scan, flags, extra);
}

void *GetModuleHandle(const char *name)
{
    return (void *)1;
}

void *LoadIcon(void *module, const char *name)
{
    return strcmp(name, "#32512") == 0 ? application_icon : NULL;
}

int SHGetSpecialFolderPath(void *owner, char *path, int folder, int create)
{
    if (folder != 7) return 0;
    mkdir(startup_folder, 0755);
    strncpy(path, startup_folder, 254);
    path[254] = 0;
    return 1;
}

int SHCreateShortcut(const char *link, const char *target)
{
    FILE *f = fopen(link, "w");
    if (!f) return 0;
    fprintf(f, "%d#%s", (int)strlen(target), target);
    fclose(f);
    return 1;
}
