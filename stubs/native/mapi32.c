/* Stand-in for the mail client behind Simple MAPI, mapi32.dll (MAPISendMail; mapped by <dllmap> in ComSoft.exe.config):
   no mail client exists here, so the mail is left as an .eml file in the outbox folder SydaTia/Outbox under the user's
   local application data (as Mono places it: $XDG_DATA_HOME, else ~/.local/share). Returns SUCCESS_SUCCESS (0). */
#define _POSIX_C_SOURCE 200809L
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <sys/time.h>
#include <time.h>

typedef struct {
    uint32_t ulReserved, ulRecipClass;
    const char *lpszName, *lpszAddress;
    uint32_t ulEIDSize;
    void *lpEntryID;
} MapiRecipDesc;

typedef struct {
    uint32_t ulReserved;
    const char *lpszSubject, *lpszNoteText, *lpszMessageType, *lpszDateReceived, *lpszConversationID;
    uint32_t flFlags;
    MapiRecipDesc *lpOriginator;
    uint32_t nRecipCount;
    MapiRecipDesc *lpRecips;
    uint32_t nFileCount;
    void *lpFiles;
} MapiMessage;

uint32_t MAPISendMail(uintptr_t session, uintptr_t ui_param, MapiMessage *message, uint32_t flags, uint32_t reserved)
{
    char path[4096];
    const char *data = getenv("XDG_DATA_HOME");
    if (data && *data)
        snprintf(path, sizeof path, "%s/SydaTia/Outbox/", data);
    else
        snprintf(path, sizeof path, "%s/.local/share/SydaTia/Outbox/", getenv("HOME"));
    for (char *p = strchr(path + 1, '/'); p; p = strchr(p + 1, '/')) {
        *p = 0;
        mkdir(path, 0777);
        *p = '/';
    }
    struct timeval now;
    struct tm local;
    gettimeofday(&now, NULL);
    localtime_r(&now.tv_sec, &local);
    size_t length = strlen(path);
    length += strftime(path + length, sizeof path - length, "%Y%m%d_%H%M%S", &local);
    snprintf(path + length, sizeof path - length, "_%03d.eml", (int)(now.tv_usec / 1000));
    FILE *file = fopen(path, "w");
    if (!file)
        return 2; /* MAPI_E_FAILURE */
    fputs("To: ", file);
    for (uint32_t i = 0; i < message->nRecipCount; i++)
        fprintf(file, "%s%s", i ? ", " : "", message->lpRecips[i].lpszName);
    fprintf(file, "\r\nSubject: %s\r\n\r\n%s", message->lpszSubject, message->lpszNoteText);
    fclose(file);
    return 0;
}
