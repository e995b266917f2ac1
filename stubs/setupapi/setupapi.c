/*
 * Stand-in for Windows' setupapi.dll and DIFxAPI.dll, for running driverinstall and driveruninstall
 * under Mono. The driver store is the folder named by the DRIVER_STORE environment variable:
 * SetupCopyOEMInf and DriverPackagePreinstall copy an existing .inf into it under its own name,
 * SetupUninstallOEMInf removes it by name, InstallHinfSection does nothing. Failures give the
 * Windows codes (as errno, which Mono reads for SetLastError).
 */
#include <errno.h>
#include <iconv.h>
#include <limits.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_PATH_NOT_FOUND 3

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

static int add_to_store(char *path)
{
    char entry[PATH_MAX];
    FILE *in, *out;
    int c;
    if (!store_path(path, entry))
        return ERROR_PATH_NOT_FOUND;
    if (!(in = fopen(path, "rb")))
        return ERROR_FILE_NOT_FOUND;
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

int SetupCopyOEMInf(const char *source, const char *media_location, int media_type, int copy_style,
                    char *destination, int destination_size, int required_size, char *component)
{
    char path[PATH_MAX];
    int error;
    snprintf(path, sizeof path, "%s", source);
    if ((error = add_to_store(path)))
        errno = error;
    return !error;
}

int SetupUninstallOEMInf(const char *inf_name, unsigned flags, void *reserved)
{
    char name[PATH_MAX], entry[PATH_MAX];
    /* DriverUninstall passes ANSI, driveruninstall's Program UTF-16 to this same entry: a UTF-16
       name's first character is followed by a zero byte. */
    if (inf_name[0] && !inf_name[1])
        from_utf16((const uint16_t *)inf_name, name, sizeof name);
    else
        snprintf(name, sizeof name, "%s", inf_name);
    if (!store_path(name, entry) || remove(entry) != 0)
    {
        errno = ERROR_FILE_NOT_FOUND;
        return 0;
    }
    return 1;
}

void InstallHinfSection(void *window, void *module, const uint16_t *command_line, int show)
{
}

unsigned DriverPackagePreinstall(const uint16_t *inf_path, unsigned flags)
{
    char path[PATH_MAX];
    from_utf16(inf_path, path, sizeof path);
    return add_to_store(path);
}
