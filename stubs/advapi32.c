/* Stand-in for Windows' sign-in service (LogonUser of advapi32.dll): the account is looked up
   by name and its uid handed back as the token; no password is checked. */
#include <errno.h>
#include <pwd.h>
#include <stddef.h>
#include <stdint.h>

#define ERROR_LOGON_FAILURE 1326

int LogonUser(const char *user, const char *domain, const char *password,
              int logonType, int logonProvider, intptr_t *token)
{
    struct passwd *pw = user ? getpwnam(user) : NULL;
    (void)domain; (void)password; (void)logonType; (void)logonProvider;
    if (pw == NULL || token == NULL)
    {
        errno = ERROR_LOGON_FAILURE;
        return 0;
    }
    *token = (intptr_t)pw->pw_uid;
    return 1;
}
