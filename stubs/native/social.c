/* Stand-in for the native `game` library: game services sign-in (one local player), leaderboards,
   achievements, the social caches (persons, friend scores, photos) and tweets. */
#include "game.h"
#include <stdlib.h>
#include <string.h>

#define PROVIDER "google_game"
typedef void (*AuthCb)(void *h, int state);
typedef void (*ListCb)(void *h, PlatformErrorInternal *e, int32_t len, const char *bytes);
typedef void (*ScoreCb)(void *h, PlatformErrorInternal *e, int64_t score);
typedef void (*PhotoCb)(void *h, PlatformErrorInternal *e, const char *personId, const char *providerId, int32_t len, const uint8_t *data);

/* ---- sign-in (SocialServiceState: 0 authenticated, 1 not; GoogleGameResponseCode 6 = NotLoggedIn) ---- */
static PlatformErrorInternal s_not_in = { 6, "not logged in" };
static void *s_auth_h; static AuthCb s_auth; static int s_in;
int gg_logged_in(void) { return s_in; }
static void sign(int in) {
    if (in == s_in) return;
    s_in = in;
    show("[game services] %s %s", user_name(), in ? "signed in" : "signed out");
    if (s_auth) s_auth(s_auth_h, in ? 0 : 1);
}
static void person(Buf *b, int typed) {
    bput(b, typed ? "{\"$type\":\"gg\",\"1\":" : "{\"1\":"); bstr(b, device_id());
    bput(b, ",\"2\":"); bstr(b, user_name()); bput(b, ",\"3\":\"" PROVIDER "\"}");
}
void BFGoogleGameRegisterAuthenticationStateChangeCallback(void *svc, void *h, AuthCb cb) { s_auth_h = h; s_auth = cb; }
int BFGoogleGameIsLoggedIn(void *svc) { return s_in; }
void BFGoogleGameLogin(void *svc, void *h, RespCb cb, int silent) { sign(1); cb(h, NULL); }
void BFGoogleGameLogout(void *svc) { sign(0); }
void BFGoogleGameGetMe(void *svc, void *h, BytesCb cb) {
    Buf b = {0};
    if (s_in) person(&b, 0); else bput(&b, "");
    bcb(&b, h, cb);
}

/* ---- leaderboards: the best score posted per leaderboard ---- */
typedef struct { char *key; int64_t score; } Best;
static Best *s_best; static int s_nbest;
static Best *best(const char *key, int add) {
    for (int i = 0; i < s_nbest; i++) if (!strcmp(s_best[i].key, key)) return &s_best[i];
    if (!add) return NULL;
    s_best = realloc(s_best, (s_nbest + 1) * sizeof *s_best);
    s_best[s_nbest] = (Best){ sdup(key), INT64_MIN };
    return &s_best[s_nbest++];
}
static void scores(Buf *b, const char *key, int max) {
    Best *s = best(key, 0);
    bput(b, "[");
    if (s && max) { bput(b, "{\"1\":"); bstr(b, device_id()); bput(b, ",\"2\":%lld}", (long long)s->score); }
    bput(b, "]");
}
void BFGoogleGamePostScore(void *svc, void *h, RespCb cb, int64_t score, const char *key) {
    if (!s_in) { cb(h, &s_not_in); return; }
    Best *s = best(key, 1);
    if (score > s->score) s->score = score;
    cb(h, NULL);
}
void BFGoogleGameGetLeaderboardScores(void *svc, void *h, ListCb cb, int timeScope, int playerScope, uint32_t maxResults, const char *key) {
    if (!s_in) { cb(h, &s_not_in, 0, NULL); return; }
    Buf b = {0}; scores(&b, key, maxResults);
    cb(h, NULL, (int32_t)b.n, b.s); free(b.s);
}
void BFGoogleGameGetMyScore(void *svc, void *h, ScoreCb cb, int timeScope, const char *key) {
    Best *s = best(key, 0);
    if (!s_in) cb(h, &s_not_in, 0); else cb(h, NULL, s ? s->score : 0);
}
static void display(void *h, RespCb cb, const char *what, const char *key) {
    if (!s_in) { cb(h, &s_not_in); return; }
    show("[game services] shows %s%s%s", what, key ? " " : "", key ? key : "");
    cb(h, NULL);
}
void BFGoogleGameDisplayLeaderboardsUI(void *svc, void *h, RespCb cb, const char *key) { display(h, cb, "leaderboard", key); }
void BFGoogleGameDisplayAllLeaderboardsUI(void *svc, void *h, RespCb cb) { display(h, cb, "all leaderboards", NULL); }
void BFGoogleGameDisplayAchievementsUI(void *svc, void *h, RespCb cb) { display(h, cb, "achievements", NULL); }

/* ---- achievements: JSON {"1":key,"2":steps,"3":unlocked,"4":revealed} ---- */
typedef struct { char *key; int steps, unlocked, revealed; } Ach;
static Ach *s_ach; static int s_nach;
static Ach *ach(void *h, RespCb cb, const char *key) {
    if (!s_in) { cb(h, &s_not_in); return NULL; }
    for (int i = 0; i < s_nach; i++) if (!strcmp(s_ach[i].key, key)) return &s_ach[i];
    s_ach = realloc(s_ach, (s_nach + 1) * sizeof *s_ach);
    s_ach[s_nach] = (Ach){ sdup(key), 0, 0, 0 };
    return &s_ach[s_nach++];
}
void BFGoogleGameUnlockAchievement(void *svc, void *h, RespCb cb, const char *key) {
    Ach *a = ach(h, cb, key);
    if (a) { a->unlocked = a->revealed = 1; cb(h, NULL); }
}
void BFGoogleGameRevealAchievement(void *svc, void *h, RespCb cb, const char *key) {
    Ach *a = ach(h, cb, key);
    if (a) { a->revealed = 1; cb(h, NULL); }
}
void BFGoogleGameSetAchievementProgress(void *svc, void *h, RespCb cb, const char *key, int progress) {
    Ach *a = ach(h, cb, key);
    if (a) { if (progress > a->steps) a->steps = progress; cb(h, NULL); }
}
void BFGoogleGameIncrementAchievementProgress(void *svc, void *h, RespCb cb, const char *key, int steps) {
    Ach *a = ach(h, cb, key);
    if (a) { a->steps += steps; cb(h, NULL); }
}
void BFGoogleGameLoadAchievements(void *svc, void *h, ListCb cb) {
    if (!s_in) { cb(h, &s_not_in, 0, NULL); return; }
    Buf b = {0}; bput(&b, "[");
    for (int i = 0; i < s_nach; i++) {
        bput(&b, "{\"1\":"); bstr(&b, s_ach[i].key);
        bput(&b, ",\"2\":%d,\"3\":%s,\"4\":%s},", s_ach[i].steps, s_ach[i].unlocked ? "true" : "false", s_ach[i].revealed ? "true" : "false");
    }
    bend(&b); bput(&b, "]");
    cb(h, NULL, (int32_t)b.n, b.s); free(b.s);
}

/* ---- photo cache: the provider has no photos (PhotoCacheResponseCode 1 InvalidProvider, 3 RefreshPhotoFailed) ---- */
static int valid(const char *p) { return p && !strcmp(p, PROVIDER); }
static const char *s_providers[] = { PROVIDER };
int BFPhotoCacheIsValidProvider(void *svc, const char *provider) { return valid(provider); }
int BFPhotoCacheGetProviders(void *svc, void *h, NamesCb cb) { cb(h, 1, s_providers); return 1; }
void BFPhotoCacheClearCache(void *svc) {}
void BFPhotoCacheClearCacheForProvider(void *svc, const char *provider) {}
void BFPhotoCacheRefreshAllPhotos(void *svc, void *h, RespCb cb) { cb(h, NULL); }
void BFPhotoCacheRefreshPhotosForProvider(void *svc, void *h, RespCb cb, const char *provider) {
    PlatformErrorInternal e;
    cb(h, valid(provider) ? NULL : err_at(&e, 1, "invalid provider"));
}
void BFPhotoCacheRefreshPhoto(void *svc, void *h, PhotoCb cb, const char *person, int size, const char *provider) {
    PlatformErrorInternal e;
    cb(h, valid(provider) ? err_at(&e, 3, "no photo") : err_at(&e, 1, "invalid provider"), person, provider, 0, NULL);
}
void BFPhotoCacheGetPhoto(void *svc, void *h, PhotoCb cb, const char *person, int size, const char *provider) {
    PlatformErrorInternal e;
    cb(h, valid(provider) ? NULL : err_at(&e, 1, "invalid provider"), person, provider, 0, NULL);
}

/* ---- friend scores cache: filled from the provider's leaderboard on refresh ---- */
typedef struct { char *key; Buf json; } Cached;
static Cached *s_cached; static int s_ncached;
void BFScoreCacheRefreshScoresForProvider(void *svc, void *h, RespCb cb, const char *provider, const char *key) {
    PlatformErrorInternal e; Cached *c = NULL;
    if (!valid(provider)) { cb(h, err_at(&e, 1, "provider does not exist")); return; }
    if (!s_in) { cb(h, err_at(&e, -1, "not logged in")); return; }
    for (int i = 0; i < s_ncached; i++) if (!strcmp(s_cached[i].key, key)) c = &s_cached[i];
    if (!c) {
        s_cached = realloc(s_cached, (s_ncached + 1) * sizeof *s_cached);
        c = &s_cached[s_ncached++]; *c = (Cached){ sdup(key), {0} };
    }
    c->json.n = 0; scores(&c->json, key, 1);
    cb(h, NULL);
}
void BFScoreCacheGetScores(void *svc, void *h, BytesCb cb, const char *provider, const char *key) {
    for (int i = 0; i < s_ncached; i++)
        if (valid(provider) && !strcmp(s_cached[i].key, key)) { cb(h, (int32_t)s_cached[i].json.n, s_cached[i].json.s); return; }
    cb(h, 0, NULL);
}

/* ---- person cache: the provider's local player, cached on refresh (SocialPersonCacheResponseCode 2 = Failed) ---- */
static int s_active, s_cached_me, s_token;
void BFSocialPersonCacheClearAllOwnerCaches(void *svc) { s_cached_me = 0; }
void BFSocialPersonCacheClearAllOwnerCachesForProvider(void *svc, const char *provider) { if (valid(provider)) s_cached_me = 0; }
void BFSocialPersonCacheClear(void *svc) { s_cached_me = 0; }
void BFSocialPersonCacheClearForProvider(void *svc, const char *provider) { if (valid(provider)) s_cached_me = 0; }
void BFSocialPersonCacheActivateProvider(void *svc, const char *provider) { if (valid(provider)) s_active = 1; }
void BFSocialPersonCacheDeactivateProvider(void *svc, const char *provider) { if (valid(provider)) s_active = 0; }
int BFSocialPersonCacheGetActiveProviders(void *svc, void *h, NamesCb cb) { cb(h, s_active, s_providers); return s_active; }
int BFSocialPersonCacheGetProviders(void *svc, void *h, NamesCb cb) { cb(h, 1, s_providers); return 1; }
static void refresh(void *h, ListCb cb, const char *provider) {
    PlatformErrorInternal e; Buf b = {0};
    if (!valid(provider) || !s_in) { cb(h, err_at(&e, 2, valid(provider) ? "not logged in" : "invalid provider"), 0, NULL); return; }
    s_cached_me = 1; s_token++;
    bput(&b, "["); person(&b, 1); bput(&b, "]");
    cb(h, NULL, (int32_t)b.n, b.s); free(b.s);
}
void BFSocialPersonCacheRefresh(void *svc, void *h, ListCb cb) {
    if (s_active) refresh(h, cb, PROVIDER); else cb(h, NULL, 0, NULL);
}
void BFSocialPersonCacheRefreshForProvider(void *svc, void *h, ListCb cb, const char *provider) { refresh(h, cb, provider); }
/* The cache holds at most the local player, who owns it; NULL arguments match anything. */
static int match(const char *owner, const char *id, const char *provider) {
    return s_cached_me && (!owner || !strcmp(owner, device_id())) && (!id || !strcmp(id, device_id())) && (!provider || valid(provider));
}
static void query(void *h, BytesCb cb, const char *owner, const char *id, const char *provider) {
    Buf b = {0}; bput(&b, "[");
    if (match(owner, id, provider)) person(&b, 1);
    bput(&b, "]"); bcb(&b, h, cb);
}
void BFSocialPersonCacheQueryAll(void *svc, void *h, BytesCb cb, int sort) { query(h, cb, NULL, NULL, NULL); }
void BFSocialPersonCacheQueryAllForOwner(void *svc, void *h, BytesCb cb, const char *owner, int sort) { query(h, cb, owner, NULL, NULL); }
void BFSocialPersonCacheQueryById(void *svc, void *h, BytesCb cb, const char *id, int sort) { query(h, cb, NULL, id, NULL); }
void BFSocialPersonCacheQueryByIdForOwner(void *svc, void *h, BytesCb cb, const char *owner, const char *id, int sort) { query(h, cb, owner, id, NULL); }
void BFSocialPersonCacheQueryByIdAndProvider(void *svc, void *h, BytesCb cb, const char *id, const char *provider, int sort) { query(h, cb, NULL, id, provider); }
void BFSocialPersonCacheQueryByIdAndProviderAndOwner(void *svc, void *h, BytesCb cb, const char *owner, const char *id, const char *provider, int sort) { query(h, cb, owner, id, provider); }
void BFSocialPersonCacheQueryAllForProvider(void *svc, void *h, BytesCb cb, const char *provider, int sort) { query(h, cb, NULL, NULL, provider); }
void BFSocialPersonCacheQueryAllForProviderAndOwner(void *svc, void *h, BytesCb cb, const char *owner, const char *provider, int sort) { query(h, cb, owner, NULL, provider); }
void BFSocialPersonCacheQueryOwners(void *svc, void *h, BytesCb cb, int sort) { query(h, cb, NULL, NULL, NULL); }
void BFSocialPersonCacheQueryOwnersForProvider(void *svc, void *h, BytesCb cb, const char *provider, int sort) { query(h, cb, NULL, NULL, provider); }
int BFSocialPersonCacheGetProviderRefreshToken(void *svc, const char *provider) { return valid(provider) ? s_token : 0; }
int64_t BFSocialPersonCacheGetNumberCachedPersonsForOwnerAndProvider(void *svc, const char *owner, const char *provider) { return match(owner, NULL, provider); }
int64_t BFSocialPersonCacheGetNumberCachedPersonsForProvider(void *svc, const char *provider) { return match(NULL, NULL, provider); }
int64_t BFSocialPersonCacheGetNumberCachedPersonsForOwner(void *svc, const char *owner) { return match(owner, NULL, NULL); }
int64_t BFSocialPersonCacheGetNumberCachedPersons(void *svc) { return match(NULL, NULL, NULL); }

/* ---- tweets: kept as events ---- */
int BFTwitterCanTweet(void *svc) { return 1; }
void BFTwitterTweetScreenShot(void *svc, void *h, RespCb cb, const char16_t *msg, int msgLen, const char *url, const char *file) {
    char *m = u16(msg, msgLen);
    ev_add("[twitter] tweet %s url=%s screenshot=%s", m, url ? url : "", file ? file : "");
    free(m); cb(h, NULL);
}
void BFTwitterTweetImageData(void *svc, void *h, RespCb cb, const char16_t *msg, int msgLen, const char *url, const uint8_t *data, int len) {
    char *m = u16(msg, msgLen);
    ev_add("[twitter] tweet %s url=%s image=%d bytes", m, url ? url : "", len);
    free(m); cb(h, NULL);
}
