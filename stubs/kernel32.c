/* Stand-in for CloseHandle of Windows' kernel32.dll: the tokens of the LogonUser stand-in
   (advapi32.c) are uids, which hold nothing to release. */
#include <stdint.h>

int CloseHandle(intptr_t handle)
{
    (void)handle;
    return 1;
}
