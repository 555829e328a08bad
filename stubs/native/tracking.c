/* Stand-in for the native `game` library: Swrve (resource defaults read back, events), Kochava and
   Localytics. Every event is kept and printed (see stub_events_* in game.c). */
#include "game.h"
#include <stdlib.h>
#include <string.h>
#include <strings.h>

static void evkv(const char *head, int n, const char **k, const char **v) {
    Buf b = {0}; bput(&b, "%s", head); bkv(&b, n, k, v);
    ev_add("%s", b.s); free(b.s);
}

/* ---- Swrve (SwrveResponseCode 2/3 = default resource/attribute not found, 4 = bad request type) ---- */
typedef void (*DismissCb)(const char *json);
typedef struct { char *res, *key, *val; } Attr;
static Attr *s_attr; static int s_nattr, s_session;

void BFSwrveStartSession(void *svc) { s_session = 1; ev_add("[swrve] session_start"); }
PlatformErrorInternal *BFSwrveStartSessionForUser(void *svc, const char *user) {
    s_session = 1; ev_add("[swrve] session_start user=%s", user); return NULL;
}
int BFSwrveIsSessionActive(void *svc) { return s_session; }
void BFSwrveSetResourceDefaults(void *svc, const char *res, int n, const char **keys, const char **values) {
    for (int i = 0; i < n; i++) {
        int j = 0;
        while (j < s_nattr && (strcmp(s_attr[j].res, res) || strcmp(s_attr[j].key, keys[i]))) j++;
        if (j == s_nattr) { s_attr = realloc(s_attr, (s_nattr + 1) * sizeof *s_attr); s_attr[s_nattr++] = (Attr){ sdup(res), sdup(keys[i]), NULL }; }
        free(s_attr[j].val); s_attr[j].val = sdup(values[i]);
    }
}
static PlatformErrorInternal *lookup(const char *res, const char *key, const char **val) {
    int found = 0;
    for (int i = 0; i < s_nattr; i++)
        if (!strcmp(s_attr[i].res, res) && (found = 1) && !strcmp(s_attr[i].key, key)) { *val = s_attr[i].val; return NULL; }
    return found ? err_new(3, "attribute not found") : err_new(2, "resource not found");
}
PlatformErrorInternal *BFSwrveGetResourceAttributeAsString(void *svc, const char *res, const char *key, char **out) {
    const char *v; PlatformErrorInternal *e = lookup(res, key, &v);
    *out = e ? NULL : sdup(v); return e;
}
PlatformErrorInternal *BFSwrveGetResourceAttributeAsFloat(void *svc, const char *res, const char *key, float *out) {
    const char *v; char *end; PlatformErrorInternal *e = lookup(res, key, &v);
    *out = 0;
    if (e) return e;
    *out = strtof(v, &end);
    return end == v || *end ? err_new(4, "not a float") : NULL;
}
PlatformErrorInternal *BFSwrveGetResourceAttributeAsInt(void *svc, const char *res, const char *key, int *out) {
    const char *v; char *end; PlatformErrorInternal *e = lookup(res, key, &v);
    *out = 0;
    if (e) return e;
    *out = (int)strtol(v, &end, 10);
    return end == v || *end ? err_new(4, "not an int") : NULL;
}
PlatformErrorInternal *BFSwrveGetResourceAttributeAsBool(void *svc, const char *res, const char *key, int *out) {
    const char *v; PlatformErrorInternal *e = lookup(res, key, &v);
    *out = 0;
    if (e) return e;
    *out = !strcasecmp(v, "true") || !strcmp(v, "1");
    return *out || !strcasecmp(v, "false") || !strcmp(v, "0") ? NULL : err_new(4, "not a bool");
}
void BFSwrveRefreshResources(void *svc, void *h, RespCb cb) { cb(h, NULL); }
PlatformErrorInternal *BFSwrveCanShowInAppMessageForEvent(void *svc, const char *event, int *out) { *out = 0; return NULL; }
PlatformErrorInternal *BFSwrveDismissInAppMessage(void *svc) { return NULL; }
PlatformErrorInternal *BFSwrveSendEvent(void *svc, const char *name) { ev_add("[swrve] %s", name); return NULL; }
PlatformErrorInternal *BFSwrveSendEventWithPayload(void *svc, const char *name, int n, const char **keys, const char **values) {
    Buf b = {0}; bput(&b, "[swrve] %s", name);
    evkv(b.s, n, keys, values); free(b.s); return NULL;
}
PlatformErrorInternal *BFSwrveSendPurchasedItemEvent(void *svc, const char *item, const char *currency, float cost, int quantity) {
    ev_add("[swrve] purchase item=%s currency=%s cost=%g quantity=%d", item, currency, cost, quantity); return NULL;
}
PlatformErrorInternal *BFSwrveSendCurrencyGivenEvent(void *svc, const char *currency, float quantity) {
    ev_add("[swrve] currency_given currency=%s quantity=%g", currency, quantity); return NULL;
}
PlatformErrorInternal *BFSwrveSendUnvalidatedIAPEvent(void *svc, int nRewards, const char **rewardKeys, const int64_t *rewardValues,
        int nCurrencies, const char **currencyKeys, const int64_t *currencyValues, double cost, const char *currency,
        const char *product, int quantity) {
    Buf b = {0};
    bput(&b, "[swrve] iap product=%s currency=%s cost=%g quantity=%d", product, currency, cost, quantity);
    for (int i = 0; i < nRewards; i++) bput(&b, " reward:%s=%lld", rewardKeys[i], (long long)rewardValues[i]);
    for (int i = 0; i < nCurrencies; i++) bput(&b, " currency:%s=%lld", currencyKeys[i], (long long)currencyValues[i]);
    ev_add("%s", b.s); free(b.s); return NULL;
}
PlatformErrorInternal *BFSwrveAssociateUserId(void *svc, const char *user) { ev_add("[swrve] user id=%s", user); return NULL; }
PlatformErrorInternal *BFSwrveAssociateUserInformation(void *svc, int n, const char **keys, const char **values) {
    evkv("[swrve] user_info", n, keys, values); return NULL;
}
PlatformErrorInternal *BFSwrveDisassociateUserInformation(void *svc, int n, const char **keys) {
    evkv("[swrve] user_info_removed", n, keys, NULL); return NULL;
}
/* No in-app message is ever shown, so none is dismissed. */
void BFSwrveRegisterForMessageDismissedCallback(void *svc, DismissCb cb) { }

/* ---- Kochava ---- */
void BFKochavaSendEvent(void *svc, const char *name, const char *value) { ev_add("[kochava] %s %s", name, value ? value : ""); }
void BFKochavaSendRevenueEvent(void *svc, float value) { ev_add("[kochava] revenue %g", value); }
void BFKochavaIdentityLinkEvent(void *svc, int n, const char **keys, const char **values) { evkv("[kochava] identity_link", n, keys, values); }
char *BFKochavaGetKochavaDeviceId(void *svc) { return sdup(device_id()); }

/* ---- Localytics ---- */
void BFLocalyticsSendRevenueEvent(void *svc, const char **keys, const char **values, int n, float revenue) {
    Buf b = {0}; bput(&b, "[localytics] revenue %g", revenue);
    evkv(b.s, n, keys, values); free(b.s);
}
void BFLocalyticsSetCustomDimensions(void *svc, const char **dims, int n) {
    Buf b = {0}; bput(&b, "[localytics] custom_dimensions");
    for (int i = 0; i < n; i++) bput(&b, " %d=%s", i, dims[i] ? dims[i] : "");
    ev_add("%s", b.s); free(b.s);
}
