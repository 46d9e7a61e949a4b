/*
 * Stand-in for kernel32.dll's file, device and memory calls (CreateFileW, DeviceIoControl,
 * ReadFile, CloseHandle, RtlZeroMemory, RtlMoveMemory) on a machine without MacDrive's drivers.
 * Only the three driver devices open: \\.\MacDrive, \\.\MacDriveApfsDriver and
 * \\.\MacDriveRAIDBusDriver. Each DeviceIoControl they receive is acknowledged and appended to
 * the driver log, one line a call: device path, control code, input bytes in hex. The log is
 * $MACDRIVE_DRIVER_LOG, or macdrive-drivers.log in $TMPDIR (else /tmp). Every other path is not
 * found: errno is set to 2, which Mono's SetLastError reads as ERROR_FILE_NOT_FOUND.
 */
#include <errno.h>
#include <fcntl.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INVALID_FUNCTION 1
#define INVALID_HANDLE_VALUE ((void *)(intptr_t)-1)

static const char *const drivers[] = {
	"\\\\.\\MacDrive",
	"\\\\.\\MacDriveApfsDriver",
	"\\\\.\\MacDriveRAIDBusDriver",
};

/* A handle is the address of the driver's path in drivers[]. */
static int is_driver(void *handle)
{
	for (size_t i = 0; i < sizeof drivers / sizeof drivers[0]; i++)
		if (handle == (void *)&drivers[i])
			return 1;
	return 0;
}

void *CreateFileW(const uint16_t *name, uint32_t access, uint32_t share, void *security,
		  uint32_t disposition, uint32_t attributes, void *template_file)
{
	char path[260];
	size_t n = 0;
	for (; name && name[n] && n < sizeof path - 1; n++)
		path[n] = name[n] < 128 ? (char)name[n] : '?';
	path[n] = 0;

	for (size_t i = 0; i < sizeof drivers / sizeof drivers[0]; i++)
		if (strcmp(path, drivers[i]) == 0)
			return (void *)&drivers[i];
	errno = ERROR_FILE_NOT_FOUND;
	return INVALID_HANDLE_VALUE;
}

int DeviceIoControl(void *handle, uint32_t code, const void *in, uint32_t in_size, void *out,
		    uint32_t out_size, uint32_t *returned, void *overlapped)
{
	if (!is_driver(handle)) {
		errno = ERROR_INVALID_FUNCTION;
		return 0;
	}

	const char *log = getenv("MACDRIVE_DRIVER_LOG");
	char fallback[4096];
	if (!log || !*log) {
		const char *tmp = getenv("TMPDIR");
		snprintf(fallback, sizeof fallback, "%s/macdrive-drivers.log", tmp && *tmp ? tmp : "/tmp");
		log = fallback;
	}

	size_t size = strlen(*(const char *const *)handle) + 16 + 2 * (size_t)in_size + 2;
	char *line = malloc(size);
	if (!line)
		return 0;
	int len = snprintf(line, size, "%s 0x%08X ", *(const char *const *)handle, code);
	for (uint32_t i = 0; i < in_size; i++)
		len += snprintf(line + len, size - len, "%02X", ((const uint8_t *)in)[i]);
	line[len++] = '\n';

	/* One write to an O_APPEND file keeps concurrent lines whole. */
	int fd = open(log, O_WRONLY | O_CREAT | O_APPEND, 0644);
	int written = fd >= 0 && write(fd, line, len) == len;
	if (fd >= 0)
		close(fd);
	free(line);
	if (!written)
		return 0;
	if (returned)
		*returned = 0;
	return 1;
}

int ReadFile(void *handle, void *buffer, uint32_t size, uint32_t *read, void *overlapped)
{
	if (read)
		*read = 0;
	errno = ERROR_INVALID_FUNCTION;
	return 0;
}

int CloseHandle(void *handle)
{
	return is_driver(handle);
}

void RtlZeroMemory(void *destination, int length)
{
	memset(destination, 0, length);
}

void RtlMoveMemory(void *destination, const void *source, int length)
{
	memmove(destination, source, length);
}
