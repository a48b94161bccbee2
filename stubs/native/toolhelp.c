/* Stand-in for the phone's toolhelp.dll process walk, read from /proc. A process's name is its
 * executable's file name, or for a Mono program the .exe it runs. */
#include <ctype.h>
#include <dirent.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define ENTRY_SIZE 564
#define EXE_OFFSET 36
#define MAX_PATH 260

typedef struct { DIR *dir; } Snapshot;

void *CreateToolhelp32Snapshot(uint32_t flags, uint32_t pid)
{
	Snapshot *s = calloc(1, sizeof *s);
	s->dir = opendir("/proc");
	return s;
}

static const char *base(const char *p)
{
	const char *b = strrchr(p, '/');
	return b ? b + 1 : p;
}

/* The process's name: the first .exe among its arguments (a Mono program), else its command. */
static int name_of(long pid, char *name, size_t size)
{
	char path[64], args[4096];
	snprintf(path, sizeof path, "/proc/%ld/cmdline", pid);
	FILE *f = fopen(path, "rb");
	if (!f)
		return 0;
	size_t n = fread(args, 1, sizeof args - 1, f);
	fclose(f);
	if (n == 0)
		return 0;
	args[n] = 0;
	snprintf(name, size, "%s", base(args));
	for (size_t i = 0; i < n; i += strlen(args + i) + 1) {
		size_t l = strlen(args + i);
		if (l > 4 && !strcasecmp(args + i + l - 4, ".exe")) {
			snprintf(name, size, "%s", base(args + i));
			break;
		}
	}
	return 1;
}

static int next(Snapshot *s, uint8_t *pe)
{
	struct dirent *d;
	char name[MAX_PATH];
	while (s && s->dir && (d = readdir(s->dir))) {
		if (!isdigit((unsigned char)d->d_name[0]))
			continue;
		long pid = strtol(d->d_name, NULL, 10);
		if (!name_of(pid, name, sizeof name))
			continue;
		memset(pe + 4, 0, ENTRY_SIZE - 4);
		uint32_t id = (uint32_t)pid;
		memcpy(pe + 8, &id, 4);
		uint16_t *exe = (uint16_t *)(pe + EXE_OFFSET);
		for (int i = 0; name[i] && i < MAX_PATH - 1; i++)
			exe[i] = (unsigned char)name[i];
		return 1;
	}
	return 0;
}

int Process32First(Snapshot *s, uint8_t *pe)
{
	if (s && s->dir)
		rewinddir(s->dir);
	return next(s, pe);
}

int Process32Next(Snapshot *s, uint8_t *pe)
{
	return next(s, pe);
}

int CloseToolhelp32Snapshot(Snapshot *s)
{
	if (s && s->dir)
		closedir(s->dir);
	free(s);
	return 1;
}
