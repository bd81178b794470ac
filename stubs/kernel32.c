/* Stand-in for Windows' kernel32 under Mono: only GetPrivateProfileString, the one member Program.cs calls. */
#include <ctype.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>

/* Cuts leading and trailing whitespace off s in place and returns its new start. */
static char *trim(char *s)
{
    char *end;
    while (isspace((unsigned char)*s)) s++;
    end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1])) *--end = 0;
    return s;
}

/* Copies the value of key in section of the ini file at filePath, or def when the file, section or
   key is missing, into retVal, cut to size - 1 characters; returns the number of characters copied. */
int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *retVal, int size, const char *filePath)
{
    char path[4096], line[4096], *p, *eq;
    const char *value = def ? def : "";
    int inSection = 0, n;
    FILE *f;

    if (size <= 0) return 0;
    snprintf(path, sizeof path, "%s", filePath);
    for (p = path; *p; p++)
        if (*p == '\\') *p = '/';
    f = fopen(path, "r");
    while (f && fgets(line, sizeof line, f)) {
        p = trim(line);
        if (*p == '[') {
            eq = strchr(p, ']');
            if (eq) *eq = 0;
            inSection = strcasecmp(trim(p + 1), section) == 0;
        } else if (inSection && (eq = strchr(p, '=')) != NULL) {
            *eq = 0;
            if (strcasecmp(trim(p), key) == 0) {
                value = trim(eq + 1);
                break;
            }
        }
    }
    n = (int)strlen(value);
    if (n > size - 1) n = size - 1;
    memmove(retVal, value, n);
    retVal[n] = 0;
    if (f) fclose(f);
    return n;
}
