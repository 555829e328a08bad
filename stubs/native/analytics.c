/* Stand-in for the native `game` library: the analytics service and its providers' servers. The
   session, users and events are kept in memory and printed; stub_analytics_* read them back. */
#include "game.h"
#include <stdlib.h>
#include <string.h>

typedef void (*ProvidersCb)(void *h, int32_t n, const char **names);
static const char *s_providers[] = { "localytics", "swrve" };
static char **s_lines; static int s_nlines, s_session;

/* Keeps and prints "[analytics<:provider>] head k=v ...". */
static void keep(const char *provider, const char *head, int n, const char **keys, const char **values) {
    Buf b = {0};
    bput(&b, "[analytics%s%s] %s", provider ? ":" : "", provider ? provider : "", head);
    bkv(&b, n, keys, values);
    s_lines = realloc(s_lines, (s_nlines + 1) * sizeof *s_lines);
    s_lines[s_nlines++] = b.s;
    show("%s", b.s);
}

void BFAnalyticsStartSession(void *svc) { s_session = 1; keep(NULL, "session started", 0, NULL, NULL); }
void BFAnalyticsStopSession(void *svc) { s_session = 0; keep(NULL, "session stopped", 0, NULL, NULL); }
int BFAnalyticsIsSessionActive(void *svc) { return s_session; }
void BFAnalyticsGetProviders(void *svc, void *h, ProvidersCb cb) { cb(h, 2, s_providers); }
void BFAnalyticsAssociateUserId(void *svc, const char *provider, const char *userId) {
    const char *k[] = { "id" }, *v[] = { userId };
    keep(provider, "user", 1, k, v);
}
void BFAnalyticsAssociateUserInformation(void *svc, const char *provider, int n, const char **keys, const char **values) { keep(provider, "user_info", n, keys, values); }
void BFAnalyticsDisassociateUserInformation(void *svc, const char *provider, int n, const char **keys) { keep(provider, "user_info_removed", n, keys, NULL); }
void BFAnalyticsSendEvent(void *svc, const char *provider, const char *name, int n, const char **keys, const char **values) { keep(provider, name, n, keys, values); }
void BFAnalyticsSendError(void *svc, const char *provider, const char *name, const char *message) {
    const char *k[] = { "message" }, *v[] = { message ? message : "" };
    keep(provider, name, 1, k, v);
}

/* Stand-in only: how many lines were kept, and the i-th (malloc'ed, freed by the caller). */
int stub_analytics_count(void) { return s_nlines; }
char *stub_analytics_get(int i) { return i >= 0 && i < s_nlines ? sdup(s_lines[i]) : NULL; }
