// Plain stand-in for the game's bug reporter program (StreamingAssets/FoundryBugReporter/FoundryBugReporter.exe), which
// ReportUtility.submitReport starts with the folder of a report to upload it to the maker's server: there is no server here.
// It reads the folder that ReportSerializer wrote, checks the report's checksum as the game computed it, and prints what it
// would send.
#include <dirent.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

static char *readText(const char *folder, const char *name)
{
	char path[4096];
	snprintf(path, sizeof path, "%s/%s", folder, name);
	FILE *file = fopen(path, "rb");
	if (!file) return NULL;
	fseek(file, 0, SEEK_END);
	long size = ftell(file);
	fseek(file, 0, SEEK_SET);
	char *text = malloc(size + 1);
	text[fread(text, 1, size, file)] = 0;
	fclose(file);
	return text;
}

static int64_t readNumber(const char *folder, const char *name)
{
	char *text = readText(folder, name);
	int64_t value = text ? strtoll(text, NULL, 10) : 0;
	free(text);
	return value;
}

int main(int argc, char **argv)
{
	if (argc < 2)
	{
		fprintf(stderr, "usage: FoundryBugReporter REPORT_FOLDER\n");
		return 2;
	}
	const char *folder = argv[1];
	char *stored = readText(folder, "checksum.txt");
	char *textHex = readText(folder, "Initial/feedback_text_hex.txt");
	if (!stored || !textHex)
	{
		fprintf(stderr, "FoundryBugReporter: %s holds no report\n", folder);
		return 1;
	}
	// the game's checksum over the mood, the version and the text, wrapping as its 64-bit arithmetic does
	uint64_t checksum = 547933519u;
	checksum += (uint64_t)(readNumber(folder, "Initial/feedback_smiley.txt") + 23463) * 17u;
	checksum += 3649346u * (uint64_t)readNumber(folder, "Initial/feedback_version_major.txt");
	checksum += 9084363u * (uint64_t)readNumber(folder, "Initial/feedback_version_minor.txt");
	checksum += 9835466u * (uint64_t)readNumber(folder, "Initial/feedback_version_revision.txt");
	for (const char *c = textHex; *c; c++)
		checksum += (uint64_t)(unsigned char)*c * 4243u;
	checksum ^= 657584234485188166u;
	if ((int64_t)checksum != strtoll(stored, NULL, 10))
	{
		fprintf(stderr, "FoundryBugReporter: the checksum of %s does not match, nothing is sent\n", folder);
		return 1;
	}
	printf("FoundryBugReporter: report %s (checksum %lld) would send:\n", folder, (long long)(int64_t)checksum);
	const char *parts[] = { "Initial", "Archive" };
	for (int i = 0; i < 2; i++)
	{
		char path[4096];
		snprintf(path, sizeof path, "%s/%s", folder, parts[i]);
		DIR *dir = opendir(path);
		if (!dir) continue;
		for (struct dirent *entry; (entry = readdir(dir)) != NULL;)
		{
			char file[8192];
			struct stat info;
			snprintf(file, sizeof file, "%s/%s", path, entry->d_name);
			if (stat(file, &info) == 0 && S_ISREG(info.st_mode))
				printf("  %s/%s (%lld bytes)\n", parts[i], entry->d_name, (long long)info.st_size);
		}
		closedir(dir);
	}
	free(stored);
	free(textHex);
	return 0;
}
