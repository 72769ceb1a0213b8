/*
 * Stand-in for the credential functions of Windows' advapi32.dll (CredWriteW, CredReadW,
 * CredDeleteW, CredFree), which this machine lacks. Built by gcc into libadvapi32.so, which Mono
 * loads for [DllImport("advapi32.dll")]. It keeps the credentials of the process in memory, keyed
 * by type and target name; nothing is written to disk.
 */
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

typedef uint16_t WCHAR;

typedef struct
{
    uint32_t dwLowDateTime;
    uint32_t dwHighDateTime;
} FILETIME;

typedef struct
{
    uint32_t Flags;
    uint32_t Type;
    WCHAR *TargetName;
    WCHAR *Comment;
    FILETIME LastWritten;
    uint32_t CredentialBlobSize;
    uint8_t *CredentialBlob;
    uint32_t Persist;
    uint32_t AttributeCount;
    void *Attributes;
    WCHAR *TargetAlias;
    WCHAR *UserName;
} CREDENTIALW;

typedef struct entry
{
    CREDENTIALW *credential;
    struct entry *next;
} entry;

static entry *store;
static pthread_mutex_t store_lock = PTHREAD_MUTEX_INITIALIZER;

static size_t wide_size(const WCHAR *text)
{
    size_t length = 0;
    if (!text)
        return 0;
    while (text[length])
        length++;
    return (length + 1) * sizeof(WCHAR);
}

static int wide_equal(const WCHAR *left, const WCHAR *right)
{
    size_t size = wide_size(left);
    return size == wide_size(right) && memcmp(left, right, size) == 0;
}

static WCHAR *place_wide(uint8_t **cursor, const WCHAR *text)
{
    size_t size = wide_size(text);
    WCHAR *placed;
    if (!text)
        return NULL;
    placed = (WCHAR *)*cursor;
    memcpy(placed, text, size);
    *cursor += size;
    return placed;
}

/* Copies a credential into one block, strings and blob included, so that one free releases it. */
static CREDENTIALW *copy_credential(const CREDENTIALW *source)
{
    size_t size = sizeof(CREDENTIALW) + source->CredentialBlobSize + wide_size(source->TargetName)
                  + wide_size(source->Comment) + wide_size(source->TargetAlias) + wide_size(source->UserName);
    CREDENTIALW *copy = malloc(size);
    uint8_t *cursor;
    if (!copy)
        return NULL;
    *copy = *source;
    copy->AttributeCount = 0;
    copy->Attributes = NULL;
    cursor = (uint8_t *)(copy + 1);
    copy->TargetName = place_wide(&cursor, source->TargetName);
    copy->Comment = place_wide(&cursor, source->Comment);
    copy->TargetAlias = place_wide(&cursor, source->TargetAlias);
    copy->UserName = place_wide(&cursor, source->UserName);
    copy->CredentialBlob = NULL;
    if (source->CredentialBlobSize && source->CredentialBlob)
    {
        copy->CredentialBlob = cursor;
        memcpy(cursor, source->CredentialBlob, source->CredentialBlobSize);
    }
    return copy;
}

static entry **find(const WCHAR *target, uint32_t type)
{
    entry **link = &store;
    while (*link && !((*link)->credential->Type == type && wide_equal((*link)->credential->TargetName, target)))
        link = &(*link)->next;
    return link;
}

/* FILETIME counts 100-nanosecond intervals since 1601-01-01 UTC. */
static FILETIME now(void)
{
    struct timespec time;
    uint64_t ticks;
    FILETIME result;
    clock_gettime(CLOCK_REALTIME, &time);
    ticks = ((uint64_t)time.tv_sec + 11644473600ULL) * 10000000ULL + (uint64_t)time.tv_nsec / 100;
    result.dwLowDateTime = (uint32_t)ticks;
    result.dwHighDateTime = (uint32_t)(ticks >> 32);
    return result;
}

int CredWriteW(const CREDENTIALW *credential, uint32_t flags)
{
    CREDENTIALW *copy;
    entry **link;
    int written = 1;
    (void)flags;
    if (!credential || !credential->TargetName || !(copy = copy_credential(credential)))
        return 0;
    copy->LastWritten = now();
    pthread_mutex_lock(&store_lock);
    link = find(copy->TargetName, copy->Type);
    if (*link)
    {
        free((*link)->credential);
        (*link)->credential = copy;
    }
    else if ((*link = malloc(sizeof(entry))))
    {
        (*link)->credential = copy;
        (*link)->next = NULL;
    }
    else
    {
        free(copy);
        written = 0;
    }
    pthread_mutex_unlock(&store_lock);
    return written;
}

int CredReadW(const WCHAR *target, uint32_t type, uint32_t flags, CREDENTIALW **credential)
{
    entry *found;
    (void)flags;
    *credential = NULL;
    if (!target)
        return 0;
    pthread_mutex_lock(&store_lock);
    found = *find(target, type);
    if (found)
        *credential = copy_credential(found->credential);
    pthread_mutex_unlock(&store_lock);
    return *credential != NULL;
}

int CredDeleteW(const WCHAR *target, uint32_t type, uint32_t flags)
{
    entry **link;
    entry *found;
    (void)flags;
    if (!target)
        return 0;
    pthread_mutex_lock(&store_lock);
    link = find(target, type);
    found = *link;
    if (found)
    {
        *link = found->next;
        free(found->credential);
        free(found);
    }
    pthread_mutex_unlock(&store_lock);
    return found != NULL;
}

void CredFree(void *buffer)
{
    free(buffer);
}
