/* Stand-in for ActiveSync's rapi.dll (CeGetVersionEx): the Pocket PC of the RAPI stand-in (stubs/ActiveSync/Rapi.cs) runs
   Windows Mobile 6 (CE 5.2). */
#include <stdint.h>

typedef struct {
    int32_t dwOSVersionInfoSize;
    int32_t dwMajorVersion;
    int32_t dwMinorVersion;
    int32_t dwBuildNumber;
    int32_t dwPlatformId;
    uint16_t szCSDVersion[128];
} CEOSVERSIONINFO;

int CeGetVersionEx(CEOSVERSIONINFO *info)
{
    info->dwMajorVersion = 5;
    info->dwMinorVersion = 2;
    info->dwBuildNumber = 1235;
    info->dwPlatformId = 3; /* Windows CE */
    info->szCSDVersion[0] = 0;
    return 1;
}
