/*
 * STAND-IN for Windows' drive-letter file system, for running TleToolsConsole.exe under Mono on
 * Linux. Loaded with LD_PRELOAD, it rewrites every path that holds a backslash before the libc
 * call:
 *   - from a drive letter ("C:\...", also after the current folder that Mono puts in front) onto
 *     $WINPATHS_ROOT/C/... ;
 *   - every '\' to '/'.
 * mkdir makes missing parents, as Directory.CreateDirectory does on Windows. A folder opened by
 * such a path lists each name but "." and ".." with a leading '\', so that LastIndexOf(@"\") on
 * what Directory.GetFiles returns finds the file name. Paths without a backslash pass untouched.
 * sendfile works on descriptors, not paths, and needs no wrapper.
 * Build: gcc -shared -fPIC -O2 -o libwinpaths.so winpaths.c -ldl
 */
#define _GNU_SOURCE
#include <dirent.h>
#include <dlfcn.h>
#include <errno.h>
#include <fcntl.h>
#include <limits.h>
#include <pthread.h>
#include <stdarg.h>
#include <stddef.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <sys/time.h>
#include <sys/types.h>
#include <unistd.h>
#include <utime.h>

#define REAL(name) static __typeof__(name) *real_##name; \
    if (!real_##name) real_##name = (__typeof__(name) *)dlsym(RTLD_NEXT, #name)

/* Writes the rewritten form of path into out and returns it, or returns path itself. */
static const char *winpath(const char *path, char *out)
{
    const char *drive = NULL;
    const char *p;
    char *o;
    const char *root;

    if (path == NULL || strchr(path, '\\') == NULL)
        return path;

    for (p = path; p[0] && p[1] && p[2]; p++) {
        if (((p[0] >= 'A' && p[0] <= 'Z') || (p[0] >= 'a' && p[0] <= 'z')) && p[1] == ':' && p[2] == '\\' &&
            (p == path || p[-1] == '/')) {
            drive = p;
            break;
        }
    }

    if (drive != NULL) {
        root = getenv("WINPATHS_ROOT");
        snprintf(out, PATH_MAX, "%s/%c/%s", root ? root : ".", drive[0], drive + 3);
    } else {
        snprintf(out, PATH_MAX, "%s", path);
    }

    for (o = out; *o; o++)
        if (*o == '\\')
            *o = '/';

    return out;
}

/* Creates the missing parents of path, as Directory.CreateDirectory does. */
static void make_parents(const char *path)
{
    char buf[PATH_MAX];
    char *s;
    REAL(mkdir);

    snprintf(buf, sizeof buf, "%s", path);
    for (s = buf + 1; *s; s++) {
        if (*s == '/') {
            *s = '\0';
            real_mkdir(buf, 0777);
            *s = '/';
        }
    }
}

/* open and open64 take a mode only when they may create the file. */
#define WRAP_OPEN(name) \
    int name(const char *path, int flags, ...) \
    { \
        char buf[PATH_MAX]; \
        mode_t mode = 0; \
        va_list ap; \
        REAL(name); \
        if (flags & (O_CREAT | O_TMPFILE)) { \
            va_start(ap, flags); \
            mode = va_arg(ap, mode_t); \
            va_end(ap); \
        } \
        return real_##name(winpath(path, buf), flags, mode); \
    }

#define WRAP0(name) \
    int name(const char *path) { char buf[PATH_MAX]; REAL(name); return real_##name(winpath(path, buf)); }

#define WRAP1(name, T2) \
    int name(const char *path, T2 a) { char buf[PATH_MAX]; REAL(name); return real_##name(winpath(path, buf), a); }

#define WRAP_PAIR(name) \
    int name(const char *from, const char *to) \
    { \
        char buf1[PATH_MAX], buf2[PATH_MAX]; \
        REAL(name); \
        return real_##name(winpath(from, buf1), winpath(to, buf2)); \
    }

WRAP_OPEN(open)
WRAP_OPEN(open64)
WRAP1(stat, struct stat *)
WRAP1(stat64, struct stat64 *)
WRAP1(lstat, struct stat *)
WRAP1(lstat64, struct stat64 *)
WRAP1(access, int)
WRAP1(chmod, mode_t)
WRAP1(utime, const struct utimbuf *)
WRAP1(utimes, const struct timeval *)
WRAP0(rmdir)
WRAP0(unlink)
WRAP_PAIR(rename)
WRAP_PAIR(link)

int mkdir(const char *path, mode_t mode)
{
    char buf[PATH_MAX];
    const char *p = winpath(path, buf);
    REAL(mkdir);

    if (p != path)
        make_parents(p);
    return real_mkdir(p, mode);
}

/*
 * Folders opened by a Windows path, each with its own entry to hand back with the name
 * prefixed by '\'.
 */
#define MAX_DIRS 64
static struct {
    DIR *dir;
    struct dirent entry;
    struct dirent64 entry64;
} dirs[MAX_DIRS];
static pthread_mutex_t dirs_lock = PTHREAD_MUTEX_INITIALIZER;

static int find_dir(DIR *dir)
{
    int i;
    for (i = 0; i < MAX_DIRS; i++)
        if (dir != NULL && dirs[i].dir == dir)
            return i;
    return -1;
}

DIR *opendir(const char *path)
{
    char buf[PATH_MAX];
    const char *p = winpath(path, buf);
    DIR *dir;
    int i;
    REAL(opendir);

    dir = real_opendir(p);
    if (dir != NULL && p != path) {
        pthread_mutex_lock(&dirs_lock);
        for (i = 0; i < MAX_DIRS && dirs[i].dir != NULL; i++)
            ;
        if (i < MAX_DIRS)
            dirs[i].dir = dir;
        pthread_mutex_unlock(&dirs_lock);
    }
    return dir;
}

int closedir(DIR *dir)
{
    int i;
    REAL(closedir);

    pthread_mutex_lock(&dirs_lock);
    i = find_dir(dir);
    if (i >= 0)
        dirs[i].dir = NULL;
    pthread_mutex_unlock(&dirs_lock);
    return real_closedir(dir);
}

/* Copies entry into out with a leading '\' on every name but "." and "..". */
#define PREFIX_NAME(out, entry) do { \
        memcpy(&(out), (entry), offsetof(__typeof__(out), d_name)); \
        snprintf((out).d_name, sizeof (out).d_name, \
                 strcmp((entry)->d_name, ".") && strcmp((entry)->d_name, "..") ? "\\%s" : "%s", (entry)->d_name); \
    } while (0)

#define WRAP_READDIR(name, type, field) \
    struct type *name(DIR *dir) \
    { \
        struct type *entry; \
        int i; \
        REAL(name); \
        entry = real_##name(dir); \
        i = find_dir(dir); \
        if (entry == NULL || i < 0) \
            return entry; \
        PREFIX_NAME(dirs[i].field, entry); \
        return &dirs[i].field; \
    }

#define WRAP_READDIR_R(name, type) \
    int name(DIR *dir, struct type *entry, struct type **result) \
    { \
        struct type copy; \
        int ret; \
        REAL(name); \
        ret = real_##name(dir, entry, result); \
        if (ret == 0 && *result != NULL && find_dir(dir) >= 0) { \
            PREFIX_NAME(copy, entry); \
            memcpy(entry, &copy, sizeof copy); \
        } \
        return ret; \
    }

WRAP_READDIR(readdir, dirent, entry)
WRAP_READDIR(readdir64, dirent64, entry64)
WRAP_READDIR_R(readdir_r, dirent)
WRAP_READDIR_R(readdir64_r, dirent64)
