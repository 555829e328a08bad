/* Stand-in for the native `game` library: the device's information (locale, system, network, clock,
   ids), read from this machine; the application's version is a constant of the stand-in. */
#define _GNU_SOURCE
#include "game.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <ctype.h>
#include <time.h>
#include <ifaddrs.h>
#include <net/if.h>
#include <sys/utsname.h>

#define APP_CODE_VERSION "1"
enum { INFO_UNAVAILABLE = 2 };   /* InformationResponseCode */
typedef void (*AdInfoCb)(void *h, PlatformErrorInternal *e, const char *advertisingId);

static struct timespec s_launch;
__attribute__((constructor)) static void launched(void) { clock_gettime(CLOCK_MONOTONIC, &s_launch); }

/* The locale's language ("en" for none, C or POSIX) or its territory (NULL for none). */
static char *locale_part(int territory) {
    const char *l = getenv("LC_ALL");
    if (!l || !*l) l = getenv("LANG");
    if (!l) l = "";
    size_t n = strcspn(l, "_.@");
    if (territory) return l[n] == '_' ? strndup(l + n + 1, strcspn(l + n + 1, ".@")) : NULL;
    return n && strncmp(l, "C", n) && strncmp(l, "POSIX", n) ? strndup(l, n) : strdup("en");
}
/* This machine's id, or without one this boot's, as hex digits. */
static char *machine_id(void) {
    const char *paths[] = { "/etc/machine-id", "/proc/sys/kernel/random/boot_id" };
    char id[128] = "", *o = id;
    for (int i = 0; i < 2 && !id[0]; i++) {
        FILE *f = fopen(paths[i], "r");
        if (f) { if (!fgets(id, sizeof id, f)) id[0] = 0; fclose(f); }
    }
    for (char *p = id; *p; p++) if (isxdigit((unsigned char)*p)) *o++ = *p;
    *o = 0;
    return id[0] ? strdup(id) : NULL;
}
static int connected(void) {
    struct ifaddrs *all, *a; int up = 0;
    if (getifaddrs(&all)) return 0;
    for (a = all; a; a = a->ifa_next)
        up |= a->ifa_addr && !(a->ifa_flags & IFF_LOOPBACK) && (a->ifa_flags & IFF_UP) && (a->ifa_flags & IFF_RUNNING);
    freeifaddrs(all);
    return up;
}

/* Answers a key with its value as text (malloc'ed, freed by the caller); 0 for a key it cannot answer. */
int BFInformationQuery(void *svc, const char *key, char **value) {
    struct utsname u; struct timespec t; char *v = NULL;
    uname(&u); clock_gettime(CLOCK_MONOTONIC, &t);
    long long ns = (t.tv_sec - s_launch.tv_sec) * 1000000000LL + t.tv_nsec - s_launch.tv_nsec;
    if (!strcmp(key, "locale.language_code")) v = locale_part(0);
    else if (!strcmp(key, "application.storefront")) v = locale_part(1);
    else if (!strcmp(key, "system.name")) v = strdup(u.sysname);
    else if (!strcmp(key, "system.version")) v = strdup(u.release);
    else if (!strcmp(key, "hw.description")) v = strdup(u.machine);
    else if (!strcmp(key, "hw.uuid")) v = machine_id();
    else if (!strcmp(key, "application.platform")) { v = strdup(u.sysname); for (char *p = v; *p; p++) *p = tolower(*p); }
    else if (!strcmp(key, "application.version") || !strcmp(key, "application.version_short")) v = strdup(APP_VERSION);
    else if (!strcmp(key, "application.code_version")) v = strdup(APP_CODE_VERSION);
    else if (!strcmp(key, "net.connected")) v = strdup(connected() ? "true" : "false");
    else if (!strcmp(key, "application.time_elapsed_since_current_launch") || !strcmp(key, "application.time_elapsed_since_current_forground"))
        { if (asprintf(&v, "%lld.%09lld", ns / 1000000000LL, ns % 1000000000LL) < 0) v = NULL; }
    *value = v;
    return v != NULL;
}

/* The advertising id: this machine's id in the 8-4-4-4-12 form; unavailable without one. */
static char *advertising_id(void) {
    char *id = machine_id(), *ad = NULL;
    if (id && strlen(id) >= 32 && asprintf(&ad, "%.8s-%.4s-%.4s-%.4s-%.12s", id, id + 8, id + 12, id + 16, id + 20) < 0) ad = NULL;
    free(id);
    return ad;
}
void BFInformationGetAdvertisingInformation(void *svc, void *h, AdInfoCb cb) {
    PlatformErrorInternal e = { INFO_UNAVAILABLE, "no advertising id on this machine" };
    char *ad = advertising_id();
    cb(h, ad ? NULL : &e, ad);
    free(ad);
}
PlatformErrorInternal *BFInformationGetAdvertisingInformationNow(void *svc, char **advertisingId) {
    *advertisingId = advertising_id();
    return *advertisingId ? NULL : err_new(INFO_UNAVAILABLE, "no advertising id on this machine");
}
