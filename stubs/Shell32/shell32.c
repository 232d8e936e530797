/* Stand-in for the Windows shell's SHGetFileInfo (shell32.dll), which this machine lacks: Mono finds
 * this library as libshell32.so on LD_LIBRARY_PATH. The shell gives no icon here, so the call
 * clears the structure and answers 0, as SHGetFileInfo does when it finds nothing. Not Microsoft code. */
#include <string.h>

unsigned long SHGetFileInfo(const char *path, unsigned int attributes, void *info, unsigned int size, unsigned int flags)
{
	(void)path;
	(void)attributes;
	(void)flags;
	if (info != 0)
		memset(info, 0, size);
	return 0;
}
