/* Stand-in for the Windows Installer engine (msi.dll), which doesn't exist off Windows: the calls a custom action makes
   on its install session. Any session handle is one session whose properties are kept in memory (a property never set
   reads as empty text); the session runs immediate actions (no deferred, rollback or commit mode); records keep their
   number of fields, and what is written to them and sent to the installer's log is accepted. Strings are UTF-16, as
   the callers pass them. Built into libmsi.so, which Mono loads for "msi.dll". */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define ERROR_SUCCESS 0
#define ERROR_MORE_DATA 234
#define MAX_PROPERTIES 256
#define MAX_TEXT 1024

typedef uint16_t wchar16;

static wchar16 names[MAX_PROPERTIES][MAX_TEXT];
static wchar16 values[MAX_PROPERTIES][MAX_TEXT];
static const wchar16 empty[1] = { 0 };
static int property_count;
#define FIRST_RECORD 1000
#define MAX_RECORDS 4096
static uint32_t record_fields[MAX_RECORDS];
static int32_t next_record = FIRST_RECORD;

static size_t len16(const wchar16 *s) { size_t n = 0; while (s && s[n]) n++; return n; }

static void copy16(wchar16 *to, const wchar16 *from)
{
    size_t n = len16(from);
    if (n >= MAX_TEXT) n = MAX_TEXT - 1;
    memcpy(to, from, n * sizeof(wchar16));
    to[n] = 0;
}

static int find(const wchar16 *name)
{
    for (int i = 0; i < property_count; i++)
        if (len16(names[i]) == len16(name) && memcmp(names[i], name, len16(name) * sizeof(wchar16)) == 0)
            return i;
    return -1;
}

uint32_t MsiCloseHandle(int32_t handle) { return ERROR_SUCCESS; }

int32_t MsiCreateRecord(uint32_t fields)
{
    if (next_record == FIRST_RECORD + MAX_RECORDS) return 0;
    record_fields[next_record - FIRST_RECORD] = fields;
    return next_record++;
}

int32_t MsiGetMode(int32_t install, uint32_t runMode) { return 0; }

uint32_t MsiGetPropertyW(int32_t install, const wchar16 *name, wchar16 *buffer, uint32_t *size)
{
    int i = find(name);
    const wchar16 *value = i < 0 ? empty : values[i];
    uint32_t n = (uint32_t)(i < 0 ? 0 : len16(value));
    if (buffer == NULL || *size <= n)
    {
        *size = n;
        return ERROR_MORE_DATA;
    }
    if (n) memcpy(buffer, value, n * sizeof(wchar16));
    buffer[n] = 0;
    *size = n;
    return ERROR_SUCCESS;
}

uint32_t MsiRecordGetFieldCount(int32_t record)
{
    return record >= FIRST_RECORD && record < next_record ? record_fields[record - FIRST_RECORD] : (uint32_t)-1;
}

int32_t MsiProcessMessage(int32_t install, uint32_t messageType, int32_t record) { return 0; }

uint32_t MsiRecordSetStringW(int32_t record, uint32_t field, const wchar16 *value) { return ERROR_SUCCESS; }

uint32_t MsiSetPropertyW(int32_t install, const wchar16 *name, const wchar16 *value)
{
    int i = find(name);
    if (i < 0)
    {
        if (property_count == MAX_PROPERTIES) return 1627; /* ERROR_FUNCTION_FAILED */
        i = property_count++;
        copy16(names[i], name);
    }
    copy16(values[i], value ? value : empty);
    return ERROR_SUCCESS;
}

uint32_t MsiGetProperty(int32_t install, const wchar16 *name, wchar16 *buffer, uint32_t *size) { return MsiGetPropertyW(install, name, buffer, size); }

uint32_t MsiRecordSetString(int32_t record, uint32_t field, const wchar16 *value) { return MsiRecordSetStringW(record, field, value); }

uint32_t MsiSetProperty(int32_t install, const wchar16 *name, const wchar16 *value) { return MsiSetPropertyW(install, name, value); }
