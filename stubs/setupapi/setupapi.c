/*
 * Stand-in for SetupIterateCabinet of Windows' setupapi.dll, which Mono loads for the program's
 * DllImport. It lists the cabinet with Debian's gcab and calls the callback once per file with
 * SPFILENOTIFY_FILEINCABINET and a FILE_IN_CABINET_INFO; on FILEOP_DOIT it extracts the file to
 * the FullTargetName the callback filled in and reports SPFILENOTIFY_FILEEXTRACTED, on
 * FILEOP_SKIP it goes on with the next file, and on FILEOP_ABORT it stops.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define MAX_PATH 260
#define SPFILENOTIFY_FILEINCABINET 0x11
#define SPFILENOTIFY_FILEEXTRACTED 0x13
#define FILEOP_ABORT 0
#define FILEOP_DOIT 1

typedef unsigned int (*PSP_FILE_CALLBACK)(unsigned int context, unsigned int notification, void *param1, void *param2);

typedef struct {
	const char *NameInCabinet;
	unsigned int FileSize;
	unsigned int Win32Error;
	unsigned short DosDate;
	unsigned short DosTime;
	unsigned short DosAttribs;
	char FullTargetName[MAX_PATH];
} FILE_IN_CABINET_INFO;

typedef struct {
	const char *Target;
	const char *Source;
	unsigned int Win32Error;
	unsigned int Flags;
} FILEPATHS;

/* Quotes s for the shell. */
static void quote(char *out, const char *s)
{
	*out++ = '\'';
	for (; *s; s++) {
		if (*s == '\'') {
			strcpy(out, "'\\''");
			out += 4;
		} else {
			*out++ = *s;
		}
	}
	*out++ = '\'';
	*out = 0;
}

/* Writes the file name of the cabinet to target, through gcab's extraction to a scratch folder. */
static int extract(const char *qcabinet, const char *name, const char *target)
{
	char scratch[] = "/tmp/setupapiXXXXXX";
	char command[16384];
	char qscratch[MAX_PATH * 4], qsource[MAX_PATH * 8], qtarget[MAX_PATH * 4];
	char source[MAX_PATH * 2];
	int rc;

	if (mkdtemp(scratch) == NULL)
		return -1;
	snprintf(source, sizeof source, "%s/%s", scratch, name);
	quote(qscratch, scratch);
	quote(qsource, source);
	quote(qtarget, target);
	snprintf(command, sizeof command, "gcab -x -C %s %s >/dev/null && mv -f %s %s", qscratch, qcabinet, qsource, qtarget);
	rc = system(command);
	snprintf(command, sizeof command, "rm -rf %s", qscratch);
	system(command);
	return rc;
}

int SetupIterateCabinet(const char *CabinetFile, unsigned int Reserved, PSP_FILE_CALLBACK MsgHandler, unsigned int Context)
{
	char qcabinet[MAX_PATH * 4];
	char command[MAX_PATH * 4 + 16];
	char line[MAX_PATH * 2];
	FILE *list;
	int ok = 1;

	(void) Reserved;
	if (access(CabinetFile, R_OK) != 0)
		return 0;
	quote(qcabinet, CabinetFile);
	snprintf(command, sizeof command, "gcab -t %s", qcabinet);
	list = popen(command, "r");
	if (list == NULL)
		return 0;

	while (ok && fgets(line, sizeof line, list) != NULL) {
		FILE_IN_CABINET_INFO info;
		FILEPATHS paths;
		unsigned int op;

		line[strcspn(line, "\r\n")] = 0;
		if (line[0] == 0)
			continue;
		memset(&info, 0, sizeof info);
		info.NameInCabinet = line;
		op = MsgHandler(Context, SPFILENOTIFY_FILEINCABINET, &info, (void *) CabinetFile);
		if (op == FILEOP_ABORT) {
			ok = 0;
		} else if (op == FILEOP_DOIT) {
			memset(&paths, 0, sizeof paths);
			paths.Target = info.FullTargetName;
			paths.Source = line;
			paths.Win32Error = extract(qcabinet, line, info.FullTargetName) == 0 ? 0 : 1;
			MsgHandler(Context, SPFILENOTIFY_FILEEXTRACTED, &paths, NULL);
			ok = paths.Win32Error == 0;
		}
	}
	return (pclose(list) == 0) && ok;
}
