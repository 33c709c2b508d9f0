/* Replacement for Windows' kernel32.dll on Linux: the four calls SpeedfanData makes,
   over POSIX shared memory. Built as libkernel32.dll.so, the name .NET looks up here.
   A handle is the file descriptor + 1, so one that opened is never 0. */
#include <fcntl.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <sys/mman.h>
#include <unistd.h>

static struct view { void *at; size_t size; struct view *next; } *views;

intptr_t OpenFileMapping(int access, int inherit, const char *name)
{
    char path[256] = "/";
    int fd = shm_open(strncat(path, name, 254), O_RDONLY, 0);
    return fd + 1;
}

void *MapViewOfFile(intptr_t handle, uint32_t access, uint32_t high, uint32_t low, uint32_t size)
{
    struct view *view = malloc(sizeof *view);
    void *at = view ? mmap(NULL, size, PROT_READ, MAP_SHARED, handle - 1, (off_t)high << 32 | low) : MAP_FAILED;
    if (at == MAP_FAILED)
        return free(view), NULL;
    *view = (struct view){ at, size, views };
    views = view;
    return at;
}

int UnmapViewOfFile(void *at)
{
    for (struct view **p = &views, *view; (view = *p); p = &view->next)
        if (view->at == at) {
            *p = view->next;
            munmap(at, view->size);
            free(view);
            return 1;
        }
    return 0;
}

int CloseHandle(intptr_t handle)
{
    return handle && close(handle - 1) == 0;
}
