/*
 * Stand-in for kernel32's private-profile (INI file) functions, so code that P/Invokes
 * "kernel32.dll" for them runs on Linux (.NET and Mono). Built by kernel32.targets as libkernel32.dll.so, the first
 * name .NET probes for "kernel32.dll" on Linux; Mono reaches it through a dllmap in <assembly>.config.
 * Exports GetPrivateProfileString/WritePrivateProfileString/GetPrivateProfileInt with the
 * W suffix (UTF-16 strings, CharSet.Unicode), the A suffix (UTF-8, CharSet.Ansi on Linux) and no suffix (either).
 * Sections and keys compare case-insensitively; values are trimmed and lose one pair of quotes.
 * Writing a NULL value deletes the key.
 * Backslashes in file names are taken as path separators.
 */
#include <ctype.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/file.h>

typedef uint16_t wchar16;
static pthread_mutex_t ini_lock = PTHREAD_MUTEX_INITIALIZER;

typedef struct { char **lines; int count; } ini_file;

static char *trim(char *s)
{
    char *end;
    while (isspace((unsigned char)*s)) s++;
    end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1])) *--end = 0;
    return s;
}

static char *unix_path(const char *file)
{
    char *p = strdup(file), *c;
    for (c = p; *c; c++) if (*c == '\\') *c = '/';
    return p;
}

static void ini_load(const char *file, ini_file *ini)
{
    char *path = unix_path(file), buf[4096];
    FILE *f = fopen(path, "r");
    int cap = 0;
    ini->lines = NULL; ini->count = 0;
    free(path);
    if (!f) return;
    flock(fileno(f), LOCK_SH);
    while (fgets(buf, sizeof buf, f))
    {
        size_t n = strlen(buf);
        while (n && (buf[n - 1] == '\n' || buf[n - 1] == '\r')) buf[--n] = 0;
        if (ini->count == 0 && (unsigned char)buf[0] == 0xEF && (unsigned char)buf[1] == 0xBB && (unsigned char)buf[2] == 0xBF)
            memmove(buf, buf + 3, n - 2);
        if (ini->count == cap) ini->lines = realloc(ini->lines, (cap = cap * 2 + 16) * sizeof(char *));
        ini->lines[ini->count++] = strdup(buf);
    }
    flock(fileno(f), LOCK_UN);
    fclose(f);
}

static void ini_free(ini_file *ini)
{
    int i;
    for (i = 0; i < ini->count; i++) free(ini->lines[i]);
    free(ini->lines);
}

/* Name of the section a line opens, copied into out; 0 if the line opens none. */
static int section_name(const char *line, char *out, size_t size)
{
    char tmp[4096], *t, *close;
    snprintf(tmp, sizeof tmp, "%s", line);
    t = trim(tmp);
    if (*t != '[' || !(close = strchr(t, ']'))) return 0;
    *close = 0;
    snprintf(out, size, "%s", trim(t + 1));
    return 1;
}

/* Key of a "key=value" line copied into out, and where its value starts; 0 if none. */
static int key_name(const char *line, char *out, size_t size, const char **value)
{
    char tmp[4096], *t, *eq;
    snprintf(tmp, sizeof tmp, "%s", line);
    t = trim(tmp);
    if (*t == ';' || *t == '[' || !(eq = strchr(t, '='))) return 0;
    *eq = 0;
    snprintf(out, size, "%s", trim(t));
    *value = strchr(line, '=') + 1;
    return 1;
}

/* Index of the section's header line, or -1. */
static int find_section(ini_file *ini, const char *section)
{
    char name[4096];
    int i;
    for (i = 0; i < ini->count; i++)
        if (section_name(ini->lines[i], name, sizeof name) && strcasecmp(name, section) == 0) return i;
    return -1;
}

/* Index of the key's line inside the section starting at start, or -1; *end gets the section's end. */
static int find_key(ini_file *ini, int start, const char *key, int *end)
{
    char name[4096];
    const char *value;
    int i, found = -1;
    for (i = start + 1; i < ini->count; i++)
    {
        if (section_name(ini->lines[i], name, sizeof name)) break;
        if (found < 0 && key_name(ini->lines[i], name, sizeof name, &value) && strcasecmp(name, key) == 0) found = i;
    }
    *end = i;
    return found;
}

uint32_t GetPrivateProfileStringA(const char *section, const char *key, const char *def, char *buf, uint32_t size, const char *file)
{
    ini_file ini;
    char name[4096], value[4096], *v;
    const char *raw;
    int start, end, line;
    if (!buf || size == 0) return 0;
    buf[0] = 0;
    if (!section || !key) return 0;
    pthread_mutex_lock(&ini_lock);
    ini_load(file, &ini);
    pthread_mutex_unlock(&ini_lock);
    start = find_section(&ini, section);
    line = start >= 0 ? find_key(&ini, start, key, &end) : -1;
    if (line >= 0)
    {
        key_name(ini.lines[line], name, sizeof name, &raw);
        snprintf(value, sizeof value, "%s", raw);
        v = trim(value);
        size_t n = strlen(v);
        if (n >= 2 && (v[0] == '"' || v[0] == '\'') && v[n - 1] == v[0]) { v[n - 1] = 0; v++; }
    }
    else
    {
        snprintf(value, sizeof value, "%s", def ? def : "");
        v = trim(value);
    }
    snprintf(buf, size, "%s", v);
    ini_free(&ini);
    return (uint32_t)strlen(buf);
}

int WritePrivateProfileStringA(const char *section, const char *key, const char *string, const char *file)
{
    ini_file ini;
    char *path, *newline = NULL;
    FILE *f;
    int i, start, end = 0, line = -1, skip_from = -1, skip_to = -1, insert_at = -1;
    if (!section || !key || !file) return 0;
    pthread_mutex_lock(&ini_lock);
    ini_load(file, &ini);
    start = find_section(&ini, section);
    if (start >= 0) line = find_key(&ini, start, key, &end);
    if (!string)
    {
        if (line >= 0) { skip_from = line; skip_to = line + 1; }
    }
    else
    {
        newline = malloc(strlen(key) + strlen(string) + 2);
        sprintf(newline, "%s=%s", key, string);
        if (line >= 0) { skip_from = line; skip_to = line + 1; insert_at = line; }
        else if (start >= 0)
        {
            insert_at = end;
            while (insert_at > start + 1 && *trim(ini.lines[insert_at - 1]) == 0) insert_at--;
        }
    }
    path = unix_path(file);
    f = fopen(path, "w");
    free(path);
    if (f)
    {
        flock(fileno(f), LOCK_EX);
        for (i = 0; i <= ini.count; i++)
        {
            if (i == insert_at) fprintf(f, "%s\n", newline);
            if (i < ini.count && (i < skip_from || i >= skip_to)) fprintf(f, "%s\n", ini.lines[i]);
        }
        if (newline && start < 0) fprintf(f, "[%s]\n%s\n", section, newline);
        flock(fileno(f), LOCK_UN);
        fclose(f);
    }
    pthread_mutex_unlock(&ini_lock);
    free(newline);
    ini_free(&ini);
    return f != NULL;
}

int32_t GetPrivateProfileIntA(const char *section, const char *key, int32_t def, const char *file)
{
    char buf[64];
    if (GetPrivateProfileStringA(section, key, "", buf, sizeof buf, file) == 0) return def;
    return (int32_t)strtol(buf, NULL, 10);
}

/* UTF-16 <-> UTF-8 for the W entry points. */
static char *to_utf8(const wchar16 *w)
{
    size_t n = 0, i, o = 0;
    char *s;
    if (!w) return NULL;
    while (w[n]) n++;
    s = malloc(n * 3 + 1);
    for (i = 0; i < n; i++)
    {
        uint32_t c = w[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && w[i + 1] >= 0xDC00 && w[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (w[++i] - 0xDC00);
        if (c < 0x80) s[o++] = (char)c;
        else if (c < 0x800) { s[o++] = 0xC0 | (c >> 6); s[o++] = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { s[o++] = 0xE0 | (c >> 12); s[o++] = 0x80 | ((c >> 6) & 0x3F); s[o++] = 0x80 | (c & 0x3F); }
        else { s[o++] = 0xF0 | (c >> 18); s[o++] = 0x80 | ((c >> 12) & 0x3F); s[o++] = 0x80 | ((c >> 6) & 0x3F); s[o++] = 0x80 | (c & 0x3F); }
    }
    s[o] = 0;
    return s;
}

/* Converts len bytes of UTF-8 into out; returns the UTF-16 units written. */
static uint32_t from_utf8(const char *s, uint32_t len, wchar16 *out, uint32_t size)
{
    uint32_t i = 0, o = 0;
    while (i < len && o < size)
    {
        unsigned char b = s[i];
        uint32_t c;
        int extra = b >= 0xF0 ? 3 : b >= 0xE0 ? 2 : b >= 0xC0 ? 1 : 0;
        c = extra ? b & (0x3F >> extra) : b;
        for (i++; extra-- > 0 && i < len; i++) c = (c << 6) | (s[i] & 0x3F);
        if (c >= 0x10000)
        {
            if (o + 2 > size) break;
            c -= 0x10000;
            out[o++] = 0xD800 + (c >> 10);
            out[o++] = 0xDC00 + (c & 0x3FF);
        }
        else out[o++] = (wchar16)c;
    }
    return o;
}

uint32_t GetPrivateProfileStringW(const wchar16 *section, const wchar16 *key, const wchar16 *def, wchar16 *buf, uint32_t size, const wchar16 *file)
{
    char *s = to_utf8(section), *k = to_utf8(key), *d = to_utf8(def), *f = to_utf8(file);
    char *tmp = malloc((size_t)size * 4 + 2);
    uint32_t n = 0;
    if (buf && size > 0)
    {
        n = GetPrivateProfileStringA(s, k, d, tmp, size * 4, f);
        n = from_utf8(tmp, n, buf, size - 1);
        buf[n] = 0;
    }
    free(s); free(k); free(d); free(f); free(tmp);
    return n;
}

int WritePrivateProfileStringW(const wchar16 *section, const wchar16 *key, const wchar16 *string, const wchar16 *file)
{
    char *s = to_utf8(section), *k = to_utf8(key), *v = to_utf8(string), *f = to_utf8(file);
    int r = WritePrivateProfileStringA(s, k, v, f);
    free(s); free(k); free(v); free(f);
    return r;
}

int32_t GetPrivateProfileIntW(const wchar16 *section, const wchar16 *key, int32_t def, const wchar16 *file)
{
    char *s = to_utf8(section), *k = to_utf8(key), *f = to_utf8(file);
    int32_t r = GetPrivateProfileIntA(s, k, def, f);
    free(s); free(k); free(f);
    return r;
}

/* The plain names serve both callers: .NET (CharSet.Unicode) hands them UTF-16, Mono (CharSet.Ansi)
   UTF-8. A file name whose second byte is NUL is taken as UTF-16 (paths are longer than one character). */
static int is_utf16(const void *file)
{
    const unsigned char *b = file;
    return b && b[0] && !b[1];
}

uint32_t GetPrivateProfileString(const void *section, const void *key, const void *def, void *buf, uint32_t size, const void *file)
{
    return is_utf16(file) ? GetPrivateProfileStringW(section, key, def, buf, size, file)
                          : GetPrivateProfileStringA(section, key, def, buf, size, file);
}

int WritePrivateProfileString(const void *section, const void *key, const void *string, const void *file)
{
    return is_utf16(file) ? WritePrivateProfileStringW(section, key, string, file)
                          : WritePrivateProfileStringA(section, key, string, file);
}

int32_t GetPrivateProfileInt(const void *section, const void *key, int32_t def, const void *file)
{
    return is_utf16(file) ? GetPrivateProfileIntW(section, key, def, file) : GetPrivateProfileIntA(section, key, def, file);
}
