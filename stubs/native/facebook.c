/* Stand-in for the native `game` library: Facebook (sign-in as this machine's user, the player's
   score, shares, app requests and app events kept as events; no friends, no photos). */
#include "game.h"
#include <stdlib.h>
#include <string.h>

/* FacebookResponseCode 1 = NotAuthenticated; SocialServiceState 0 authenticated, 1 not. */
typedef void (*AuthCb)(void *h, int state);
typedef void (*ListCb)(void *h, PlatformErrorInternal *e, int32_t len, const char *bytes);
typedef void (*ScoreCb)(void *h, PlatformErrorInternal *e, int64_t score);
typedef void (*PhotoCb)(void *h, PlatformErrorInternal *e, int32_t len, const uint8_t *data);
char *BFErrorReportingGetUuid(void);

static PlatformErrorInternal s_not_in = { 1, "not logged in" };
static void *s_auth_h; static AuthCb s_auth;
static char *s_token;                      /* the access token, NULL while signed out */
static int s_has_score, s_limit; static int64_t s_score;

static void sign(int in) {
    if (in == (s_token != NULL)) return;
    free(s_token); s_token = in ? BFErrorReportingGetUuid() : NULL;
    show("[facebook] %s %s", user_name(), in ? "signed in" : "signed out");
    if (s_auth) s_auth(s_auth_h, in ? 0 : 1);
}
void BFFacebookRegisterAuthenticationStateChangeCallback(void *svc, void *h, AuthCb cb) { s_auth_h = h; s_auth = cb; }
int fb_logged_in(void) { return s_token != NULL; }
int BFFacebookIsLoggedIn(void *svc) { return s_token != NULL; }
void BFFacebookLogin(void *svc, void *h, RespCb cb, int silent) { sign(1); cb(h, NULL); }
void BFFacebookLogout(void *svc) { sign(0); }
void BFFacebookGetMe(void *svc, void *h, BytesCb cb) {
    Buf b = {0}; bput(&b, "");
    if (s_token) { bput(&b, "{\"1\":"); bstr(&b, device_id()); bput(&b, ",\"2\":"); bstr(&b, user_name()); bput(&b, ",\"3\":\"facebook\"}"); }
    bcb(&b, h, cb);
}
char *BFFacebookGetAccessToken(void *svc) { return s_token ? sdup(s_token) : NULL; }

void BFFacebookShareLinkContent(void *svc, void *h, RespCb cb, const char *title, const char *description, const char *quote,
                                const char *contentUrl, const char *imageUrl, int mode) {
    if (!s_token) { cb(h, &s_not_in); return; }
    ev_add("[facebook] share mode=%d title=%s description=%s quote=%s url=%s image=%s", mode, title ? title : "",
           description ? description : "", quote ? quote : "", contentUrl ? contentUrl : "", imageUrl ? imageUrl : "");
    cb(h, NULL);
}
int BFFacebookIsShareLinkContentModeSupported(void *svc, int mode) { return mode >= 0 && mode <= 2; }
void BFFacebookSendAppRequest(void *svc, void *h, RespCb cb, int filter, int n, const char **ids, const char *message, const char *data) {
    if (!s_token) { cb(h, &s_not_in); return; }
    Buf b = {0}; bput(&b, "[facebook] app_request filter=%d to=", filter);
    for (int i = 0; i < n; i++) bput(&b, "%s%s", i ? "," : "", ids[i]);
    ev_add("%s message=%s data=%s", b.s, message ? message : "", data ? data : "");
    free(b.s); cb(h, NULL);
}

void BFFacebookPostScore(void *svc, void *h, RespCb cb, int64_t score) {
    if (!s_token) { cb(h, &s_not_in); return; }
    s_score = score; s_has_score = 1; cb(h, NULL);
}
void BFFacebookGetScore(void *svc, void *h, ScoreCb cb) {
    if (!s_token) cb(h, &s_not_in, 0); else cb(h, NULL, s_has_score ? s_score : 0);
}
void BFFacebookDeleteScore(void *svc, void *h, RespCb cb) {
    if (!s_token) { cb(h, &s_not_in); return; }
    s_has_score = 0; cb(h, NULL);
}
void BFFacebookGetFriends(void *svc, void *h, ListCb cb) {
    if (!s_token) cb(h, &s_not_in, 0, NULL); else cb(h, NULL, 2, "[]");
}
void BFFacebookGetPhoto(void *svc, void *h, PhotoCb cb, const char *facebookId, int size) {
    if (!s_token) cb(h, &s_not_in, 0, NULL); else cb(h, NULL, 0, NULL);
}

void BFFacebookSetLimitEventAndDataUsage(void *svc, int limit) { s_limit = limit; }
int BFFacebookGetLimitEventAndDataUsage(void *svc) { return s_limit; }
PlatformErrorInternal *BFFacebookLogPurchase(void *svc, double amount, const char *currency, int n, const char **keys, const char **values) {
    Buf b = {0}; bput(&b, "[facebook] purchase %g %s", amount, currency ? currency : "");
    bkv(&b, n, keys, values); ev_add("%s", b.s); free(b.s); return NULL;
}
PlatformErrorInternal *BFFacebookLogEvent(void *svc, const char *name, double valueToSum, int hasValueToSum, int n, const char **keys, const char **values) {
    Buf b = {0}; bput(&b, "[facebook] %s", name);
    if (hasValueToSum) bput(&b, " value=%g", valueToSum);
    bkv(&b, n, keys, values); ev_add("%s", b.s); free(b.s); return NULL;
}
