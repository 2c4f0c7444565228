/*
 * Stand-in for the Windows DLL functions that Calnonor P/Invokes (wininet, shlwapi, user32).
 * Mono has no such DLLs; the assemblies' .dll.config / .exe.config map them here with <dllmap>.
 * It lets the code run on Linux: the machine is online, it is not a server OS, and window
 * calls are accepted without doing anything.
 */

/* wininet: InternetGetConnectedState(out int flags, int reserved) */
int InternetGetConnectedState(int *flags, int reserved)
{
    (void)reserved;
    if (flags) {
        *flags = 0x02; /* INTERNET_CONNECTION_LAN */
    }
    return 1;
}

/* shlwapi: IsOS (ordinal #437) */
int IsOS(int os)
{
    (void)os;
    return 0;
}

/* user32: ShowWindow / SetForegroundWindow */
int ShowWindow(void *handle, int command)
{
    (void)handle;
    (void)command;
    return 1;
}

int SetForegroundWindow(void *handle)
{
    (void)handle;
    return 1;
}
