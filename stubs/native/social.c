/* Stand-in for the native `game` library: game services sign-in (one local player), leaderboards,
   achievements, the social caches (persons, friend scores, photos) and tweets. Scores posted and
   achievements unlocked are kept as events too (stub_events_*). */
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
static void person(Buf *b, const char *type, const char *alias, const char *provider) {
    bput(b, "{"); if (type) bput(b, "\"$type\":\"%s\",", type);
    bput(b, "\"1\":"); bstr(b, device_id()); bput(b, ",\"2\":"); bstr(b, alias); bput(b, ",\"3\":"); bstr(b, provider); bput(b, "}");
}
void BFGoogleGameRegisterAuthenticationStateChangeCallback(void *svc, void *h, AuthCb cb) { s_auth_h = h; s_auth = cb; }
int BFGoogleGameIsLoggedIn(void *svc) { return s_in; }
void BFGoogleGameLogin(void *svc, void *h, RespCb cb, int silent) { sign(1); cb(h, NULL); }
void BFGoogleGameLogout(void *svc) { sign(0); }
void BFGoogleGameGetMe(void *svc, void *h, BytesCb cb) {
    Buf b = {0};
    if (s_in) person(&b, NULL, user_name(), PROVIDER); else bput(&b, "");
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
    ev_add("[game services] score %lld posted to %s", (long long)score, key);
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
/* ---- achievements: JSON {"1":key,"2":steps,"3":unlocked,"4":revealed} ---- */
typedef struct { char *key; int steps, unlocked, revealed; } Ach;
static Ach *s_ach; static int s_nach;

/* The screens show the best scores posted (to every leaderboard, or to `key`), or the achievements unlocked. */
static void display(void *h, RespCb cb, const char *what, const char *key) {
    if (!s_in) { cb(h, &s_not_in); return; }
    Buf b = {0}; bput(&b, "[game services] shows %s%s%s:", what, key ? " " : "", key ? key : "");
    if (!strcmp(what, "achievements")) { for (int i = 0; i < s_nach; i++) if (s_ach[i].unlocked) bput(&b, " %s", s_ach[i].key); }
    else for (int i = 0; i < s_nbest; i++) if (!key || !strcmp(s_best[i].key, key)) bput(&b, " %s=%lld", s_best[i].key, (long long)s_best[i].score);
    show("%s", b.s); free(b.s);
    cb(h, NULL);
}
void BFGoogleGameDisplayLeaderboardsUI(void *svc, void *h, RespCb cb, const char *key) { display(h, cb, "leaderboard", key); }
void BFGoogleGameDisplayAllLeaderboardsUI(void *svc, void *h, RespCb cb) { display(h, cb, "all leaderboards", NULL); }
void BFGoogleGameDisplayAchievementsUI(void *svc, void *h, RespCb cb) { display(h, cb, "achievements", NULL); }

static Ach *ach(void *h, RespCb cb, const char *key) {
    if (!s_in) { cb(h, &s_not_in); return NULL; }
    for (int i = 0; i < s_nach; i++) if (!strcmp(s_ach[i].key, key)) return &s_ach[i];
    s_ach = realloc(s_ach, (s_nach + 1) * sizeof *s_ach);
    s_ach[s_nach] = (Ach){ sdup(key), 0, 0, 0 };
    return &s_ach[s_nach++];
}
void BFGoogleGameUnlockAchievement(void *svc, void *h, RespCb cb, const char *key) {
    Ach *a = ach(h, cb, key);
    if (a) { a->unlocked = a->revealed = 1; ev_add("[game services] achievement %s unlocked", key); cb(h, NULL); }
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

/* ---- the photo and person caches' providers: each one's local player, while signed in ---- */
#define NPROV 2
static const struct { const char *id, *type; int (*in)(void); } s_prov[NPROV] = { { PROVIDER, "gg", gg_logged_in }, { "facebook", "fb", fb_logged_in } };
static const char *s_providers[NPROV] = { PROVIDER, "facebook" };
static int prov(const char *p) { for (int i = 0; i < NPROV; i++) if (p && !strcmp(p, s_prov[i].id)) return i; return -1; }
static int valid(const char *p) { return p && !strcmp(p, PROVIDER); }

/* ---- photo cache: a refresh keeps a blank placeholder (a 1x1 PNG) for each signed-in local player
   (PhotoCacheResponseCode 1 InvalidProvider, 3 RefreshPhotoFailed) ---- */
static const uint8_t s_blank[] = {
    0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00, 0x00, 0x00, 0x0D, 0x49, 0x48, 0x44, 0x52, 0x00, 0x00, 0x00, 0x01,
    0x00, 0x00, 0x00, 0x01, 0x08, 0x06, 0x00, 0x00, 0x00, 0x1F, 0x15, 0xC4, 0x89, 0x00, 0x00, 0x00, 0x0A, 0x49, 0x44, 0x41,
    0x54, 0x78, 0x9C, 0x63, 0x00, 0x01, 0x00, 0x00, 0x05, 0x00, 0x01, 0x0D, 0x0A, 0x2D, 0xB4, 0x00, 0x00, 0x00, 0x00, 0x49,
    0x45, 0x4E, 0x44, 0xAE, 0x42, 0x60, 0x82 };
static int s_photo[NPROV];
static int keep_photo(int i) { if (s_prov[i].in()) s_photo[i] = 1; return s_photo[i]; }
int BFPhotoCacheIsValidProvider(void *svc, const char *provider) { return prov(provider) >= 0; }
int BFPhotoCacheGetProviders(void *svc, void *h, NamesCb cb) { cb(h, NPROV, s_providers); return NPROV; }
void BFPhotoCacheClearCache(void *svc) { memset(s_photo, 0, sizeof s_photo); }
void BFPhotoCacheClearCacheForProvider(void *svc, const char *provider) { int i = prov(provider); if (i >= 0) s_photo[i] = 0; }
void BFPhotoCacheRefreshAllPhotos(void *svc, void *h, RespCb cb) { for (int i = 0; i < NPROV; i++) keep_photo(i); cb(h, NULL); }
void BFPhotoCacheRefreshPhotosForProvider(void *svc, void *h, RespCb cb, const char *provider) {
    PlatformErrorInternal e; int i = prov(provider);
    if (i >= 0) keep_photo(i);
    cb(h, i >= 0 ? NULL : err_at(&e, 1, "invalid provider"));
}
static void photo(void *h, PhotoCb cb, const char *person, const char *provider, int refresh) {
    PlatformErrorInternal e; int i = prov(provider);
    int has = i >= 0 && person && !strcmp(person, device_id()) && (refresh ? keep_photo(i) : s_photo[i]);
    cb(h, i < 0 ? err_at(&e, 1, "invalid provider") : refresh && !has ? err_at(&e, 3, "no photo") : NULL,
       person, provider, has ? (int32_t)sizeof s_blank : 0, has ? s_blank : NULL);
}
void BFPhotoCacheRefreshPhoto(void *svc, void *h, PhotoCb cb, const char *person, int size, const char *provider) { photo(h, cb, person, provider, 1); }
void BFPhotoCacheGetPhoto(void *svc, void *h, PhotoCb cb, const char *person, int size, const char *provider) { photo(h, cb, person, provider, 0); }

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

/* ---- person cache: each provider's local player, who owns that provider's cache, kept on refresh
   (SocialPersonCacheResponseCode 2 = Failed); sorted queries order by alias, then provider ---- */
static int s_active[NPROV], s_token[NPROV]; static char *s_alias[NPROV];   /* NULL: not cached */
static void drop(int i) { if (i >= 0) { free(s_alias[i]); s_alias[i] = NULL; } }
static void drop_all(void) { for (int i = 0; i < NPROV; i++) drop(i); }
void BFSocialPersonCacheClearAllOwnerCaches(void *svc) { drop_all(); }
void BFSocialPersonCacheClearAllOwnerCachesForProvider(void *svc, const char *provider) { drop(prov(provider)); }
void BFSocialPersonCacheClear(void *svc) { drop_all(); }
void BFSocialPersonCacheClearForProvider(void *svc, const char *provider) { drop(prov(provider)); }
void BFSocialPersonCacheActivateProvider(void *svc, const char *provider) { int i = prov(provider); if (i >= 0) s_active[i] = 1; }
void BFSocialPersonCacheDeactivateProvider(void *svc, const char *provider) { int i = prov(provider); if (i >= 0) s_active[i] = 0; }
int BFSocialPersonCacheGetActiveProviders(void *svc, void *h, NamesCb cb) {
    const char *names[NPROV]; int n = 0;
    for (int i = 0; i < NPROV; i++) if (s_active[i]) names[n++] = s_prov[i].id;
    cb(h, n, names); return n;
}
int BFSocialPersonCacheGetProviders(void *svc, void *h, NamesCb cb) { cb(h, NPROV, s_providers); return NPROV; }
static void cached(Buf *b, int i) { person(b, s_prov[i].type, s_alias[i], s_prov[i].id); bput(b, ","); }
static int refresh(Buf *b, int i) {
    if (!s_prov[i].in()) return 0;
    drop(i); s_alias[i] = sdup(user_name()); s_token[i]++;
    cached(b, i); return 1;
}
static void refreshed(void *h, ListCb cb, Buf *b, const char *fail) {
    PlatformErrorInternal e;
    bend(b); bput(b, "]");
    cb(h, fail ? err_at(&e, 2, fail) : NULL, (int32_t)b->n, b->s); free(b->s);
}
void BFSocialPersonCacheRefresh(void *svc, void *h, ListCb cb) {
    Buf b = {0}; const char *fail = NULL; bput(&b, "[");
    for (int i = 0; i < NPROV; i++) if (s_active[i] && !refresh(&b, i)) fail = "not logged in";
    refreshed(h, cb, &b, fail);
}
void BFSocialPersonCacheRefreshForProvider(void *svc, void *h, ListCb cb, const char *provider) {
    Buf b = {0}; int i = prov(provider); bput(&b, "[");
    refreshed(h, cb, &b, i < 0 ? "invalid provider" : refresh(&b, i) ? NULL : "not logged in");
}
/* Each cached person is its provider's local player, the owner; NULL arguments match anything. */
static int match(int i, const char *owner, const char *id, const char *provider) {
    return s_alias[i] && (!owner || !strcmp(owner, device_id())) && (!id || !strcmp(id, device_id())) && (!provider || !strcmp(provider, s_prov[i].id));
}
static int s_sort;   /* SocialPersonCacheQuerySortOptions: 0 None (cache order), 1 Ascending, 2 Descending */
static int by_alias(const void *a, const void *b) {
    int i = *(const int *)a, j = *(const int *)b, c = strcmp(s_alias[i], s_alias[j]);
    if (!c) c = strcmp(s_prov[i].id, s_prov[j].id);
    return s_sort == 2 ? -c : c;
}
static void query(void *h, BytesCb cb, const char *owner, const char *id, const char *provider, int sort) {
    int found[NPROV], n = 0; Buf b = {0};
    for (int i = 0; i < NPROV; i++) if (match(i, owner, id, provider)) found[n++] = i;
    if (sort) { s_sort = sort; qsort(found, n, sizeof *found, by_alias); }
    bput(&b, "[");
    for (int k = 0; k < n; k++) cached(&b, found[k]);
    bend(&b); bput(&b, "]"); bcb(&b, h, cb);
}
static int64_t count(const char *owner, const char *provider) {
    int64_t n = 0;
    for (int i = 0; i < NPROV; i++) n += match(i, owner, NULL, provider);
    return n;
}
void BFSocialPersonCacheQueryAll(void *svc, void *h, BytesCb cb, int sort) { query(h, cb, NULL, NULL, NULL, sort); }
void BFSocialPersonCacheQueryAllForOwner(void *svc, void *h, BytesCb cb, const char *owner, int sort) { query(h, cb, owner, NULL, NULL, sort); }
void BFSocialPersonCacheQueryById(void *svc, void *h, BytesCb cb, const char *id, int sort) { query(h, cb, NULL, id, NULL, sort); }
void BFSocialPersonCacheQueryByIdForOwner(void *svc, void *h, BytesCb cb, const char *owner, const char *id, int sort) { query(h, cb, owner, id, NULL, sort); }
void BFSocialPersonCacheQueryByIdAndProvider(void *svc, void *h, BytesCb cb, const char *id, const char *provider, int sort) { query(h, cb, NULL, id, provider, sort); }
void BFSocialPersonCacheQueryByIdAndProviderAndOwner(void *svc, void *h, BytesCb cb, const char *owner, const char *id, const char *provider, int sort) { query(h, cb, owner, id, provider, sort); }
void BFSocialPersonCacheQueryAllForProvider(void *svc, void *h, BytesCb cb, const char *provider, int sort) { query(h, cb, NULL, NULL, provider, sort); }
void BFSocialPersonCacheQueryAllForProviderAndOwner(void *svc, void *h, BytesCb cb, const char *owner, const char *provider, int sort) { query(h, cb, owner, NULL, provider, sort); }
void BFSocialPersonCacheQueryOwners(void *svc, void *h, BytesCb cb, int sort) { query(h, cb, NULL, NULL, NULL, sort); }
void BFSocialPersonCacheQueryOwnersForProvider(void *svc, void *h, BytesCb cb, const char *provider, int sort) { query(h, cb, NULL, NULL, provider, sort); }
int BFSocialPersonCacheGetProviderRefreshToken(void *svc, const char *provider) { int i = prov(provider); return i >= 0 ? s_token[i] : 0; }
int64_t BFSocialPersonCacheGetNumberCachedPersonsForOwnerAndProvider(void *svc, const char *owner, const char *provider) { return count(owner, provider); }
int64_t BFSocialPersonCacheGetNumberCachedPersonsForProvider(void *svc, const char *provider) { return count(NULL, provider); }
int64_t BFSocialPersonCacheGetNumberCachedPersonsForOwner(void *svc, const char *owner) { return count(owner, NULL); }
int64_t BFSocialPersonCacheGetNumberCachedPersons(void *svc) { return count(NULL, NULL); }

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
