/* Stand-in for the native `game` library: the store (IAP) and rewarded video ads.
   Products are those the game described, given back with the price it described (in US dollars).
   Nothing is paid unless a test calls stub_iap_set_purchase; no ad is ready unless it calls
   stub_video_ad_set_ready. */
#include "game.h"
#include <stdlib.h>
#include <string.h>

/* IAPResponseCode values used here. */
enum { IAP_PRODUCT_NOT_FOUND = 1, IAP_DESCRIPTION_NOT_SET = 12, IAP_PURCHASING_UNAVAILABLE = 13 };
typedef void (*SubsCb)(void *h, PlatformErrorInternal *e, int32_t len, const char *bytes);
typedef void (*FlagCb)(void *h, PlatformErrorInternal *e, int32_t result);
typedef void (*KeyCb)(void *h, const char *key);

typedef struct { char *name, *id; int type; double price; } Product;  /* type: ProductType; price in US dollars, -1 if not described */
typedef struct { char *name, *id; int type, outstanding; } Owned;
static Product *s_prod; static int s_nprod;
static Owned *s_own; static int s_nown;
static char **s_paid; static int s_npaid;                         /* set by stub_iap_set_purchase */
static int s_mode;

static Product *prod(const char *name) {
    for (int i = 0; i < s_nprod; i++) if (name && !strcmp(s_prod[i].name, name)) return &s_prod[i];
    return NULL;
}
static int paid(Product *p) {
    for (int i = 0; i < s_npaid; i++)
        if (!strcmp(s_paid[i], p->name) || !strcmp(s_paid[i], p->id)) {
            free(s_paid[i]); s_paid[i] = s_paid[--s_npaid]; return 1;
        }
    return 0;
}
static void own(Product *p) {
    s_own = realloc(s_own, (s_nown + 1) * sizeof *s_own);
    s_own[s_nown++] = (Owned){ sdup(p->name), sdup(p->id), p->type, 1 };
}
static int owned(Owned *o) { return o->outstanding || o->type != 0; }

static void on_desc(void *ctx, int obj, const char *k, const char *v) {
    if (obj >= s_nprod) {
        s_prod = realloc(s_prod, (obj + 1) * sizeof *s_prod);
        s_prod[s_nprod++] = (Product){ sdup(""), sdup(""), 0, -1 };
    }
    Product *p = &s_prod[obj];
    if (!strcmp(k, "1")) { free(p->name); p->name = sdup(v); }
    else if (!strcmp(k, "2")) { free(p->id); p->id = sdup(v); }
    else if (!strcmp(k, "3")) p->type = atoi(v);
    else if (!strcmp(k, "4")) p->price = atof(v);
}
void BFIAPSetPlatformProductDescription(void *svc, void *h, RespCb cb, const char *json) {
    while (s_nprod) { s_nprod--; free(s_prod[s_nprod].name); free(s_prod[s_nprod].id); }
    json_each(json, on_desc, NULL);
    cb(h, NULL);
}

static void purchase(void *h, RespCb cb, const char *name) {
    PlatformErrorInternal e; Product *p = prod(name);
    if (!p) { cb(h, err_at(&e, IAP_PRODUCT_NOT_FOUND, "product not found")); return; }
    if (!paid(p)) {
        show("[store] purchase of %s: not paid", name);
        cb(h, err_at(&e, IAP_PURCHASING_UNAVAILABLE, "no payment can be made on this machine"));
        return;
    }
    own(p);
    show("[store] purchase of %s: paid", name);
    cb(h, NULL);
}
void BFIAPPurchaseProduct(void *svc, void *h, RespCb cb, const char *name) { purchase(h, cb, name); }
void BFIAPPurchaseSubscription(void *svc, void *h, RespCb cb, const char *name) { purchase(h, cb, name); }

void BFIAPGetSubscriptions(void *svc, void *h, SubsCb cb) {
    Buf b = {0}; bput(&b, "[");
    for (int i = 0; i < s_nown; i++) {
        if (s_own[i].type != 2) continue;
        bput(&b, "{\"1\":"); bstr(&b, s_own[i].name); bput(&b, ",\"2\":"); bstr(&b, s_own[i].id); bput(&b, ",\"3\":0},");
    }
    bend(&b); bput(&b, "]");
    cb(h, NULL, (int32_t)b.n, b.s); free(b.s);
}

/* Lists the outstanding purchases (of `name` if given, at most `max`); consume marks them done. */
static void purchases(void *h, BytesCb cb, const char *name, int state, int max, int consume) {
    Buf b = {0}; bput(&b, "[");
    for (int i = 0; i < s_nown && max; i++) {
        Owned *o = &s_own[i];
        if (!o->outstanding || state != 0 || (name && strcmp(o->name, name))) continue;
        Buf r = {0}; bput(&r, "{\"productId\":"); bstr(&r, o->id); bput(&r, "}");
        bput(&b, "{\"1\":"); bstr(&b, o->name); bput(&b, ",\"2\":"); bstr(&b, r.s); bput(&b, ",\"3\":false},");
        free(r.s);
        if (consume) o->outstanding = 0;
        max--;
    }
    bend(&b); bput(&b, "]"); bcb(&b, h, cb);
}
void BFIAPConsumeOutstandingPurchases(void *svc, void *h, BytesCb cb, int state) { purchases(h, cb, NULL, state, -1, 1); }
void BFIAPConsumePurchase(void *svc, void *h, BytesCb cb, const char *name, int state) { purchases(h, cb, name, state, 1, 1); }
void BFIAPConsumePurchases(void *svc, void *h, BytesCb cb, const char *name, int state) { purchases(h, cb, name, state, -1, 1); }
void BFIAPGetUnconsumedPurchases(void *svc, void *h, BytesCb cb, int state) { purchases(h, cb, NULL, state, -1, 0); }

int BFIAPGetProductNames(void *svc, void *h, NamesCb cb) {
    const char **names = malloc((s_nprod + 1) * sizeof *names);
    for (int i = 0; i < s_nprod; i++) names[i] = s_prod[i].name;
    cb(h, s_nprod, names); free(names);
    return s_nprod;
}
static int products(void *h, BytesCb cb, const char *name) {
    Buf b = {0}; int n = 0; bput(&b, "[");
    for (int i = 0; i < s_nprod; i++) {
        if (name && strcmp(s_prod[i].name, name)) continue;
        bput(&b, "{\"1\":"); bstr(&b, s_prod[i].name); bput(&b, ",\"2\":"); bstr(&b, s_prod[i].id);
        if (s_prod[i].price < 0) bput(&b, ",\"3\":0,\"4\":\"\",\"5\":\"\"");
        else bput(&b, ",\"3\":%g,\"4\":\"USD\",\"5\":\"$%.2f\"", s_prod[i].price, s_prod[i].price);
        bput(&b, ",\"6\":\"\",\"7\":\"\"},");
        n++;
    }
    bend(&b); bput(&b, "]"); bcb(&b, h, cb);
    return n;
}
int BFIAPGetProduct(void *svc, void *h, BytesCb cb, const char *name) { return products(h, cb, name); }
int BFIAPGetProducts(void *svc, void *h, BytesCb cb) { return products(h, cb, NULL); }

int BFIAPNumberPurchasedForProduct(void *svc, const char *name, int state) {
    int n = 0;
    for (int i = 0; i < s_nown; i++) n += state == 0 && owned(&s_own[i]) && !strcmp(s_own[i].name, name);
    return n;
}
int BFIAPTotalNumberOfProductPurchased(void *svc, int state) {
    int n = 0;
    for (int i = 0; i < s_nown; i++) n += state == 0 && owned(&s_own[i]);
    return n;
}
void BFIAPHasPurchasesThatNeedProcessing(void *svc, void *h, FlagCb cb) {
    int n = 0;
    for (int i = 0; i < s_nown; i++) n |= s_own[i].outstanding;
    cb(h, NULL, n);
}
void BFIAPProcessPurchases(void *svc, void *h, RespCb cb) { cb(h, NULL); }
int BFIAPCanPurchase(void *svc) { return 1; }
int BFIAPHasProducts(void *svc) { return s_nprod > 0; }
void BFIAPClearPurchaseHistory(void *svc) {
    while (s_nown) { s_nown--; free(s_own[s_nown].name); free(s_own[s_nown].id); }
}
/* Restores what was paid (stub_iap_set_purchase) and the durable products owned; finding none is done too. */
void BFIAPRestorePurchases(void *svc, void *h, RespCb cb) {
    int n = 0;
    for (int i = 0; i < s_nprod; i++) while (paid(&s_prod[i])) own(&s_prod[i]);
    for (int i = 0; i < s_nown; i++) if (owned(&s_own[i])) { s_own[i].outstanding = 1; n++; }
    show("[store] restore: %d purchase(s)", n);
    cb(h, NULL);
}
void BFIAPRefreshProducts(void *svc, void *h, RespCb cb) {
    PlatformErrorInternal e;
    cb(h, s_nprod ? NULL : err_at(&e, IAP_DESCRIPTION_NOT_SET, "product description not set"));
}
void BFIAPGetRestoreKey(void *svc, void *h, KeyCb cb) { cb(h, device_id()); }
PlatformErrorInternal *BFIAPSetPurchaseMode(void *svc, int mode) { s_mode = mode; return NULL; }
int BFIAPGetPurchaseMode(void *svc) { return s_mode; }

/* Stand-in only: the next purchase (or restore) of this product, by name or product id, is paid. */
void stub_iap_set_purchase(const char *productId) {
    s_paid = realloc(s_paid, (s_npaid + 1) * sizeof *s_paid);
    s_paid[s_npaid++] = sdup(productId);
}

/* ---- rewarded video (GoogleVideoAdsResponseCode 3 = AdNotAvailable) ---- */
typedef void (*AdCb)(void *h, PlatformErrorInternal *e, float amount, const char *currency);
static int s_ad_ready;
/* Ready after stub_video_ad_set_ready, or always under GAME_STUB_VIDEO_READY=1. */
static int ad_ready(void) {
    const char *env = getenv("GAME_STUB_VIDEO_READY");
    return s_ad_ready || (env && atoi(env) == 1);
}
void BFGoogleVideoAdsShowIncentivizedVideoAd(void *svc, void *h, AdCb cb, const char *adUnit) {
    PlatformErrorInternal e;
    if (!ad_ready()) { cb(h, err_at(&e, 3, "no ad available"), 0, NULL); return; }
    s_ad_ready = 0;
    show("[ads] rewarded video %s shown", adUnit);
    cb(h, NULL, 0, "");
}
void BFGoogleVideoAdsPreloadAd(void *svc, void *h, RespCb cb, const char *adUnit) {
    PlatformErrorInternal e;
    cb(h, ad_ready() ? NULL : err_at(&e, 3, "no ad available"));
}
int BFGoogleVideoAdsIsAdReady(void *svc, const char *adUnit) { return ad_ready(); }
PlatformErrorInternal *BFGoogleVideoAdsCancelPreload(void *svc) { return NULL; }
/* Stand-in only: whether a rewarded video is ready (showing one uses it up). */
void stub_video_ad_set_ready(int ready) { s_ad_ready = ready; }
