/*
 * Stand-in for the few Windows API calls the program makes (not Windows itself), for running
 * under Mono on Linux. App.config maps kernel32.dll, user32.dll and Shcore.dll here with <dllmap>.
 *
 * kernel32 GetPrivateProfileString does the real work: it reads an ini file (the path may use
 * backslashes; section and key names match case-insensitively, like Windows). The user32 and
 * Shcore calls answer with the usual values of a Windows desktop at 96 dpi.
 */
#include <ctype.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>

static char *trim(char *s)
{
    char *e;
    while (isspace((unsigned char)*s)) s++;
    e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1])) *--e = '\0';
    return s;
}

static int copy_out(const char *src, char *buf, int size)
{
    int n;
    if (buf == NULL || size <= 0) return 0;
    n = (int)strlen(src);
    if (n > size - 1) n = size - 1;
    memcpy(buf, src, n);
    buf[n] = '\0';
    return n;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *buf, int size, const char *file)
{
    char path[4096], line[4096];
    char *p, *s, *eq, *v;
    int in_section = 0;
    size_t len;
    FILE *fp;

    if (section == NULL || key == NULL || file == NULL) return copy_out(def ? def : "", buf, size);
    snprintf(path, sizeof path, "%s", file);
    for (p = path; *p; p++) if (*p == '\\') *p = '/';
    fp = fopen(path, "r");
    if (fp == NULL) return copy_out(def ? def : "", buf, size);
    while (fgets(line, sizeof line, fp) != NULL) {
        s = line;
        if ((unsigned char)s[0] == 0xEF && (unsigned char)s[1] == 0xBB && (unsigned char)s[2] == 0xBF) s += 3;
        s = trim(s);
        if (*s == ';' || *s == '\0') continue;
        if (*s == '[') {
            p = strchr(s, ']');
            if (p != NULL) *p = '\0';
            in_section = strcasecmp(trim(s + 1), section) == 0;
            continue;
        }
        if (!in_section || (eq = strchr(s, '=')) == NULL) continue;
        *eq = '\0';
        if (strcasecmp(trim(s), key) != 0) continue;
        v = trim(eq + 1);
        len = strlen(v);
        if (len >= 2 && (v[0] == '"' || v[0] == '\'') && v[len - 1] == v[0]) {
            v[len - 1] = '\0';
            v++;
        }
        fclose(fp);
        return copy_out(v, buf, size);
    }
    fclose(fp);
    return copy_out(def ? def : "", buf, size);
}

/* user32 */
int GetSystemMetrics(int index)
{
    switch (index) {
    case 0: return 1920;            /* SM_CXSCREEN */
    case 1: return 1080;            /* SM_CYSCREEN */
    case 2: case 3: return 17;      /* SM_CXVSCROLL, SM_CYHSCROLL */
    case 4: return 23;              /* SM_CYCAPTION */
    case 5: case 6: return 1;       /* SM_CXBORDER, SM_CYBORDER */
    case 7: case 8: return 3;       /* SM_CXDLGFRAME, SM_CYDLGFRAME */
    case 11: case 12: return 32;    /* SM_CXICON, SM_CYICON */
    case 15: return 20;             /* SM_CYMENU */
    case 32: case 33: return 4;     /* SM_CXFRAME, SM_CYFRAME */
    case 45: case 46: return 2;     /* SM_CXEDGE, SM_CYEDGE */
    case 49: case 50: return 16;    /* SM_CXSMICON, SM_CYSMICON */
    case 92: return 4;              /* SM_CXPADDEDBORDER */
    default: return 0;
    }
}

long SendMessage(void *hwnd, int msg, long wparam, long lparam) { return 0; }
int PrintWindow(void *hwnd, void *hdc, unsigned flags) { return 0; }
void *MonitorFromWindow(void *hwnd, int flags) { return (void *)1; }
int SetForegroundWindow(void *hwnd) { return 1; }
int ShowWindowAsync(void *hwnd, int cmd) { return 1; }
int IsIconic(void *hwnd) { return 0; }

/* Shcore: 96 dpi (100 %) */
long GetDpiForMonitor(void *hmonitor, int type, unsigned *dpix, unsigned *dpiy)
{
    if (dpix) *dpix = 96;
    if (dpiy) *dpiy = 96;
    return 0;
}
