/* Stand-in for the Windows secur32 TranslateName: translates between DOMAIN\name
 * (NameSamCompatible, 2) and distinguished names (NameFullyQualifiedDN, 1) using the
 * directory data file named by DIRECTORY_DATA (stubs/directory.ldif). Strings are UTF-16.
 * On entry *size is the buffer capacity in characters; on return it is the length written
 * with the terminating null, or the length needed when the buffer is too small.
 * Returns 1 on success and 0 when the name is unknown or the buffer too small. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <stdint.h>

#define MAX_ENTRIES 512
#define MAX_TEXT 512

struct entry { char dn[MAX_TEXT]; char sam[MAX_TEXT]; char flat[MAX_TEXT]; int domain; };

static int read_entries(struct entry *entries)
{
    const char *file_name = getenv("DIRECTORY_DATA");
    FILE *file = file_name ? fopen(file_name, "r") : NULL;
    char line[1024];
    int count = 0, open = 0;
    if (!file)
        return 0;
    while (fgets(line, sizeof line, file)) {
        char *value;
        line[strcspn(line, "\r\n")] = 0;
        if (line[0] == 0 || line[0] == '#') { open = 0; continue; }
        if (!open) {
            if (count == MAX_ENTRIES) break;
            memset(&entries[count++], 0, sizeof(struct entry));
            open = 1;
        }
        value = strchr(line, ':');
        if (!value) continue;
        *value++ = 0;
        while (*value == ' ') value++;
        if (!strcasecmp(line, "dn")) snprintf(entries[count - 1].dn, MAX_TEXT, "%s", value);
        else if (!strcasecmp(line, "sAMAccountName")) snprintf(entries[count - 1].sam, MAX_TEXT, "%s", value);
        else if (!strcasecmp(line, "name")) snprintf(entries[count - 1].flat, MAX_TEXT, "%s", value);
        else if (!strcasecmp(line, "objectClass") && !strcasecmp(value, "domain")) entries[count - 1].domain = 1;
    }
    fclose(file);
    return count;
}

/* the domain that holds dn: its dn equals dn or ends it after a comma */
static struct entry *domain_of(struct entry *entries, int count, const char *dn)
{
    size_t length = strlen(dn);
    for (int i = 0; i < count; i++) {
        size_t domain_length = strlen(entries[i].dn);
        if (!entries[i].domain || domain_length > length) continue;
        if (!strcasecmp(dn + length - domain_length, entries[i].dn)
            && (domain_length == length || dn[length - domain_length - 1] == ','))
            return &entries[i];
    }
    return NULL;
}

int TranslateName(const uint16_t *account_name, int account_format, int desired_format,
                  uint16_t *translated, int *size)
{
    static struct entry entries[MAX_ENTRIES];
    char name[MAX_TEXT], result[2 * MAX_TEXT + 2];
    int count = read_entries(entries), i, found = 0;

    for (i = 0; account_name[i] && i < MAX_TEXT - 1; i++)
        name[i] = (char)account_name[i];
    name[i] = 0;

    if (account_format == 2 && desired_format == 1) {
        char *logon = strchr(name, '\\');
        if (!logon) return 0;
        *logon++ = 0;
        for (i = 0; i < count && !found; i++)
            if (entries[i].domain && !strcasecmp(entries[i].flat, name)) {
                struct entry *domain = &entries[i];
                if (*logon == 0) {
                    snprintf(result, sizeof result, "%s", domain->dn);
                    found = 1;
                }
                for (int j = 0; j < count && !found; j++)
                    if (!strcasecmp(entries[j].sam, logon) && domain_of(entries, count, entries[j].dn) == domain) {
                        snprintf(result, sizeof result, "%s", entries[j].dn);
                        found = 1;
                    }
            }
    } else if (account_format == 1 && desired_format == 2) {
        for (i = 0; i < count && !found; i++)
            if (!strcasecmp(entries[i].dn, name)) {
                struct entry *domain = domain_of(entries, count, entries[i].dn);
                if (!domain) break;
                snprintf(result, sizeof result, "%s\\%s", domain->flat, entries[i].domain ? "" : entries[i].sam);
                found = 1;
            }
    }
    if (!found)
        return 0;

    int needed = (int)strlen(result) + 1;
    if (needed > *size) {
        *size = needed;
        return 0;
    }
    for (i = 0; i < needed; i++)
        translated[i] = (uint16_t)(unsigned char)result[i];
    *size = needed;
    return 1;
}
