/*
 * Stand-in for Windows' kernel32 profile functions, for Linux builds and tests: only
 * GetPrivateProfileString, WritePrivateProfileString and GetPrivateProfileInt, which IniHandler
 * declares. Built as libkernel32.so; strings arrive as UTF-8. Section and key names are compared
 * without case, and spaces around '=' are trimmed.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

struct IniFind
{
	const char *keyLine, *keyLineEnd;	/* the key's line, without its line break */
	const char *value, *valueEnd;		/* the key's value, trimmed */
	const char *sectionEnd;				/* after the section's last non-blank line */
};

/* Reads the whole file with a terminating 0; NULL where it can't be read. */
static char *readFile(const char *path)
{
	FILE *f = fopen(path, "rb");
	char *text = NULL;
	size_t len = 0, got;
	char chunk[4096];

	if (!f)
		return NULL;
	while ((got = fread(chunk, 1, sizeof chunk, f)) > 0)
	{
		text = realloc(text, len + got + 1);
		memcpy(text + len, chunk, got);
		len += got;
	}
	fclose(f);
	if (!text)
		text = calloc(1, 1);
	text[len] = 0;
	return text;
}

static void trim(const char **b, const char **e)
{
	while (*b < *e && (**b == ' ' || **b == '\t'))
		(*b)++;
	while (*e > *b && ((*e)[-1] == ' ' || (*e)[-1] == '\t'))
		(*e)--;
}

static int spanEquals(const char *b, const char *e, const char *name)
{
	size_t n = strlen(name);
	return (size_t)(e - b) == n && strncasecmp(b, name, n) == 0;
}

/* Returns 2 where the key is found in [section], 1 where only the section is, else 0. */
static int findKey(const char *text, const char *section, const char *key, struct IniFind *found)
{
	const char *p = text;
	int inSection = 0, result = 0;

	while (*p)
	{
		const char *lineEnd = p + strcspn(p, "\r\n");
		const char *b = p, *e = lineEnd;

		trim(&b, &e);
		if (b < e && *b == '[')
		{
			const char *nameEnd = memchr(b, ']', e - b);
			const char *nameBegin = b + 1;

			if (inSection)
				break;
			if (nameEnd)
			{
				trim(&nameBegin, &nameEnd);
				inSection = spanEquals(nameBegin, nameEnd, section);
			}
			if (inSection)
			{
				result = 1;
				found->sectionEnd = lineEnd;
			}
		}
		else if (inSection && b < e)
		{
			const char *eq = memchr(b, '=', e - b);

			found->sectionEnd = lineEnd;
			if (eq)
			{
				const char *keyEnd = eq, *value = eq + 1;

				trim(&b, &keyEnd);
				if (spanEquals(b, keyEnd, key))
				{
					trim(&value, &e);
					found->keyLine = p;
					found->keyLineEnd = lineEnd;
					found->value = value;
					found->valueEnd = e;
					return 2;
				}
			}
		}
		p = lineEnd;
		if (*p == '\r')
			p++;
		if (*p == '\n')
			p++;
	}
	return result;
}

unsigned int GetPrivateProfileString(const char *section, const char *key, const char *defaultValue,
	char *returned, int size, const char *filePath)
{
	char *text = readFile(filePath);
	struct IniFind found;
	const char *b = defaultValue ? defaultValue : "";
	size_t n = strlen(b);

	if (text && findKey(text, section, key, &found) == 2)
	{
		b = found.value;
		n = found.valueEnd - found.value;
	}
	if (size <= 0)
		n = 0;
	else
	{
		if (n > (size_t)size - 1)
			n = size - 1;
		memcpy(returned, b, n);
		returned[n] = 0;
	}
	free(text);
	return (unsigned int)n;
}

unsigned int GetPrivateProfileInt(const char *section, const char *key, int defaultValue, const char *filePath)
{
	char value[64];

	if (GetPrivateProfileString(section, key, "", value, sizeof value, filePath) == 0)
		return (unsigned int)defaultValue;
	return (unsigned int)strtol(value, NULL, 10);
}

int WritePrivateProfileString(const char *section, const char *key, const char *value, const char *filePath)
{
	char *text = readFile(filePath);
	const char *tail, *newline;
	struct IniFind found;
	int where;
	FILE *f;

	if (!text)
		text = calloc(1, 1);
	where = findKey(text, section, key, &found);
	/* added lines take the file's own line break */
	newline = strstr(text, "\r\n") ? "\r\n" : "\n";
	f = fopen(filePath, "wb");
	if (!f)
	{
		free(text);
		return 0;
	}
	if (where == 2)
	{
		/* the key's line is replaced */
		tail = found.keyLineEnd;
		fwrite(text, 1, found.keyLine - text, f);
		fprintf(f, "%s=%s", key, value);
	}
	else if (where == 1)
	{
		/* the key goes after the section's last line */
		tail = found.sectionEnd;
		fwrite(text, 1, tail - text, f);
		fprintf(f, "%s%s=%s", newline, key, value);
	}
	else
	{
		/* the section goes at the end of the file */
		tail = text + strlen(text);
		fputs(text, f);
		if (tail > text && tail[-1] != '\n')
			fputs(newline, f);
		fprintf(f, "[%s]%s%s=%s%s", section, newline, key, value, newline);
	}
	fputs(tail, f);
	fclose(f);
	free(text);
	return 1;
}
