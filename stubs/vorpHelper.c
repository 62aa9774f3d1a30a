/*
 * Stand-in for the maker's vorpHelper.dll, for Linux builds and tests: only GetProfileDataFromDB,
 * the member that the settings restore calls. Built as libvorpHelper.dll.so. Its profile database
 * is a UTF-8 text file with one GUID=Name line per profile; only the name is looked up.
 */
#include <iconv.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>

/* Converts with iconv and returns the bytes written; output that doesn't fit is left out. */
static size_t convert(const char *to, const char *from, const char *src, size_t srcLen, char *dst, size_t dstLen)
{
	iconv_t cd = iconv_open(to, from);
	char *in = (char *)src, *out = dst;

	if (cd == (iconv_t)-1)
		return 0;
	iconv(cd, &in, &srcLen, &out, &dstLen);
	iconv_close(cd);
	return out - dst;
}

/* Strings are UTF-16 but for the narrow GUID and version; bool is a 4-byte BOOL. */
int GetProfileDataFromDB(const uint16_t *dbPath, const char *profileGUID, uint32_t maxStrLen,
	uint16_t *dstName, char *dstVersion, uint16_t *dstExeNames,
	uint16_t *dstAuthor, uint16_t *dstComment, uint32_t *dstFlags,
	uint16_t *dstCreateTime, uint16_t *dstLastModTimeSystem, uint16_t *dstLastModTimeUser, int showMessages)
{
	char path[4096], line[4096];
	size_t pathLen = 0, guidLen = strlen(profileGUID);
	int found = 0;
	FILE *f;

	while (dbPath[pathLen])
		pathLen++;
	path[convert("UTF-8", "UTF-16LE", (const char *)dbPath, pathLen * 2, path, sizeof path - 1)] = 0;
	f = fopen(path, "r");
	if (!f)
		return 0;
	while (!found && fgets(line, sizeof line, f))
	{
		if (strncasecmp(line, profileGUID, guidLen) == 0 && line[guidLen] == '=')
		{
			const char *name = line + guidLen + 1;

			found = 1;
			if (dstName && maxStrLen > 0)
				dstName[convert("UTF-16LE", "UTF-8", name, strcspn(name, "\r\n"), (char *)dstName, (maxStrLen - 1) * 2) / 2] = 0;
		}
	}
	fclose(f);
	return found;
}
