/* Stand-in for the kernel32 named-pipe server calls of BTManager (CreateNamedPipe, ConnectNamedPipe, ReadFile, WriteFile,
   DisconnectNamedPipe, CloseHandle, GetLastError), mapped by a <dllmap> in BTManager.exe.config. A pipe \\.\pipe\NAME is the Unix socket
   $TMPDIR/CoreFxPipe_NAME, where Mono's System.IO.Pipes.NamedPipeClientStream(".", "NAME") connects. */
#include <errno.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <sys/un.h>
#include <unistd.h>

#define ERROR_INVALID_HANDLE 6
#define ERROR_PIPE_BUSY 231
#define ERROR_PIPE_CONNECTED 535
#define MAX_HANDLES 1024

static __thread int last_error;
static int connection[MAX_HANDLES];
static char *pipe_path[MAX_HANDLES];

static void socket_path(const char *name, struct sockaddr_un *addr)
{
    const char *tmp = getenv("TMPDIR");
    const char *base = strrchr(name, '\\');
    memset(addr, 0, sizeof *addr);
    addr->sun_family = AF_UNIX;
    snprintf(addr->sun_path, sizeof addr->sun_path, "%s/CoreFxPipe_%s", tmp && *tmp ? tmp : "/tmp", base ? base + 1 : name);
}

int CreateNamedPipe(const char *name, unsigned open_mode, unsigned pipe_mode, unsigned max_instances, unsigned out_size,
                    unsigned in_size, unsigned timeout, void *security)
{
    struct sockaddr_un addr;
    int probe, fd;
    socket_path(name, &addr);
    probe = socket(AF_UNIX, SOCK_STREAM, 0);
    if (probe >= 0 && connect(probe, (struct sockaddr *)&addr, sizeof addr) == 0) {
        close(probe); /* another server holds the one instance */
        last_error = ERROR_PIPE_BUSY;
        return -1;
    }
    if (probe >= 0)
        close(probe);
    unlink(addr.sun_path);
    fd = socket(AF_UNIX, SOCK_STREAM, 0);
    if (fd < 0 || fd >= MAX_HANDLES || bind(fd, (struct sockaddr *)&addr, sizeof addr) != 0 || listen(fd, 1) != 0) {
        last_error = errno;
        if (fd >= 0)
            close(fd);
        return -1;
    }
    connection[fd] = -1;
    pipe_path[fd] = strdup(addr.sun_path);
    return fd;
}

int ConnectNamedPipe(int pipe, void *overlapped)
{
    if (pipe < 0 || pipe >= MAX_HANDLES || !pipe_path[pipe]) {
        last_error = ERROR_INVALID_HANDLE;
        return 0;
    }
    if (connection[pipe] >= 0) {
        last_error = ERROR_PIPE_CONNECTED;
        return 0;
    }
    connection[pipe] = accept(pipe, NULL, NULL);
    if (connection[pipe] < 0) {
        last_error = errno;
        return 0;
    }
    return 1;
}

static int data_fd(int handle)
{
    return handle >= 0 && handle < MAX_HANDLES && pipe_path[handle] ? connection[handle] : handle;
}

int ReadFile(int handle, void *buffer, unsigned size, unsigned *read_bytes, void *overlapped)
{
    ssize_t n = read(data_fd(handle), buffer, size);
    *read_bytes = n > 0 ? (unsigned)n : 0;
    if (n <= 0)
        last_error = errno;
    return n > 0;
}

int WriteFile(int handle, const void *buffer, unsigned size, unsigned *written, void *overlapped)
{
    ssize_t n = write(data_fd(handle), buffer, size);
    *written = n > 0 ? (unsigned)n : 0;
    if (n < 0)
        last_error = errno;
    return n == (ssize_t)size;
}

int DisconnectNamedPipe(int pipe)
{
    if (pipe < 0 || pipe >= MAX_HANDLES || !pipe_path[pipe]) {
        last_error = ERROR_INVALID_HANDLE;
        return 0;
    }
    if (connection[pipe] >= 0)
        close(connection[pipe]);
    connection[pipe] = -1;
    return 1;
}

int CloseHandle(int handle)
{
    if (handle >= 0 && handle < MAX_HANDLES && pipe_path[handle]) {
        DisconnectNamedPipe(handle);
        unlink(pipe_path[handle]);
        free(pipe_path[handle]);
        pipe_path[handle] = NULL;
    }
    return close(handle) == 0;
}

int GetLastError(void)
{
    return last_error;
}
