/*
 * Stand-in for Windows' setupapi.dll and DIFxAPI.dll, for running driverinstall and driveruninstall
 * under Mono. The driver store is the folder named by the DRIVER_STORE environment variable:
 * SetupCopyOEMInf and DriverPackagePreinstall publish an existing .inf in it as oem<N>.inf (a package
 * already there, an .inf of the same content, keeps its name), SetupUninstallOEMInf removes it by
 * that published name, InstallHinfSection does nothing. Entry points carry Windows' A/W names, and
 * only those the programs call. Failures give the Windows codes (as errno, which Mono reads for
 * SetLastError).
 */
#include <dirent.h>
#include <errno.h>
#include <iconv.h>
#include <limits.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_PATH_NOT_FOUND 3
#define SP_COPY_REPLACEONLY 0x2

/* UTF-16 (LPWStr, CharSet.Unicode) to UTF-8 */
static void from_utf16(const uint16_t *text, char *out, size_t size)
{
    size_t length = 0, out_left = size - 1;
    char *in = (char *)text;
    iconv_t cd = iconv_open("UTF-8", "UTF-16LE");
    while (text[length])
        length++;
    length *= 2;
    iconv(cd, &in, &length, &out, &out_left);
    iconv_close(cd);
    *out = 0;
}

/* Windows takes both separators; the store entry is DRIVER_STORE/<file name>. */
static int store_path(char *path, char *entry)
{
    const char *store = getenv("DRIVER_STORE");
    char *c, *name = path;
    for (c = path; *c; c++)
        if (*c == '\\' || *c == '/')
        {
            *c = '/';
            name = c + 1;
        }
    if (!store)
        return 0;
    snprintf(entry, PATH_MAX, "%s/%s", store, name);
    return 1;
}

/* 1 when the two files hold the same bytes */
static int same(const char *path, const char *other)
{
    FILE *a = fopen(path, "rb"), *b = fopen(other, "rb");
    int c = 0, d = 1;
    if (a && b)
        while ((c = getc(a)) == (d = getc(b)) && c != EOF)
            ;
    if (a)
        fclose(a);
    if (b)
        fclose(b);
    return c == d;
}

/* Sets entry to the store's oem<N>.inf holding the same .inf as path and returns 1; else sets it to
   the first unused oem<N>.inf and returns 0. */
static int published(const char *path, char *entry)
{
    const char *store = getenv("DRIVER_STORE");
    DIR *dir = opendir(store);
    struct dirent *item;
    int n, end;
    while (dir && (item = readdir(dir)))
        if (end = 0, sscanf(item->d_name, "oem%d.inf%n", &n, &end) == 1 && end && !item->d_name[end])
        {
            snprintf(entry, PATH_MAX, "%s/%s", store, item->d_name);
            if (same(path, entry))
            {
                closedir(dir);
                return 1;
            }
        }
    if (dir)
        closedir(dir);
    for (n = 0; snprintf(entry, PATH_MAX, "%s/oem%d.inf", store, n), access(entry, F_OK) == 0; n++)
        ;
    return 0;
}

/* Publishes the .inf at path in the store (unless copy_style is SP_COPY_REPLACEONLY) and sets entry
   to its store path. */
static int add_to_store(char *path, int copy_style, char *entry)
{
    FILE *in, *out;
    int c, found;
    if (!store_path(path, entry))
        return ERROR_PATH_NOT_FOUND;
    if (!(in = fopen(path, "rb")))
        return ERROR_FILE_NOT_FOUND;
    if ((found = published(path, entry)) || (copy_style & SP_COPY_REPLACEONLY))
    {
        fclose(in);
        return found ? 0 : ERROR_FILE_NOT_FOUND;
    }
    if (!(out = fopen(entry, "wb")))
    {
        fclose(in);
        return ERROR_PATH_NOT_FOUND;
    }
    while ((c = getc(in)) != EOF)
        putc(c, out);
    fclose(in);
    fclose(out);
    return 0;
}

/* The destination gets the published path (Windows gives its full path in the INF folder). */
int SetupCopyOEMInfA(const char *source, const char *media_location, int media_type, int copy_style,
                     char *destination, int destination_size, void *required_size, void *component)
{
    char path[PATH_MAX], entry[PATH_MAX];
    int error;
    snprintf(path, sizeof path, "%s", source);
    if ((error = add_to_store(path, copy_style, entry)))
        errno = error;
    else if (destination)
        snprintf(destination, destination_size, "%s", entry);
    return !error;
}

/* Takes the published name, oem<N>.inf */
int SetupUninstallOEMInfA(const char *inf_name, unsigned flags, void *reserved)
{
    char name[PATH_MAX], entry[PATH_MAX];
    snprintf(name, sizeof name, "%s", inf_name);
    if (!store_path(name, entry) || unlink(entry) != 0)
    {
        errno = ERROR_FILE_NOT_FOUND;
        return 0;
    }
    return 1;
}

int SetupUninstallOEMInfW(const uint16_t *inf_name, unsigned flags, void *reserved)
{
    char name[PATH_MAX];
    from_utf16(inf_name, name, sizeof name);
    return SetupUninstallOEMInfA(name, flags, reserved);
}

void InstallHinfSectionW(void *window, void *module, const uint16_t *command_line, int show)
{
}

unsigned DriverPackagePreinstallW(const uint16_t *inf_path, unsigned flags)
{
    char path[PATH_MAX], entry[PATH_MAX];
    from_utf16(inf_path, path, sizeof path);
    return add_to_store(path, 0, entry);
}
