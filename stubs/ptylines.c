/*
 * Stand-in for the modem-control lines of a serial cable (LD_PRELOAD library).
 * A pseudo-terminal has no DTR/RTS lines, so the kernel refuses TIOCMGET, TIOCMSET, TIOCMBIS
 * and TIOCMBIC on it with ENOTTY, and System.IO.Ports cannot open it while DtrEnable is set.
 * Where the kernel refuses them, this library answers those four requests itself and keeps
 * the line states per file descriptor; every other ioctl goes on to the real one.
 * Build: gcc -shared -fPIC -o stubs/ptylines.so stubs/ptylines.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

#define MAX_FDS 4096

static int line_states[MAX_FDS];

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list args;
    void *argument;
    int result;

    va_start(args, request);
    argument = va_arg(args, void *);
    va_end(args);

    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    result = real_ioctl(fd, request, argument);
    if (result == 0 || errno != ENOTTY || fd < 0 || fd >= MAX_FDS)
        return result;

    switch (request) {
    case TIOCMGET:
        *(int *)argument = line_states[fd];
        return 0;
    case TIOCMSET:
        line_states[fd] = *(int *)argument;
        return 0;
    case TIOCMBIS:
        line_states[fd] |= *(int *)argument;
        return 0;
    case TIOCMBIC:
        line_states[fd] &= ~*(int *)argument;
        return 0;
    default:
        return result;
    }
}
