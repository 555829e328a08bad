/* Stand-in for the native `game` library: banner and interstitial ads. Banners shown are kept by tag
   and printed; no interstitial is ready unless a test calls stub_ads_set_interstitial_ready. */
#include "game.h"
#include <stdlib.h>
#include <string.h>

enum { ADS_TAG_NOT_ACTIVE = 1, ADS_NOT_FOUND = 3 };   /* AdsResponseCode */
typedef void (*AdsCb)(void *h, PlatformErrorInternal *e);
static char **s_banners; static int s_nbanners, s_disabled, s_ready;

static int banner(const char *tag) {
    for (int i = 0; i < s_nbanners; i++) if (!strcmp(s_banners[i], tag)) return i;
    return -1;
}
static void ads_print(const char *what, const char *tag) { show("[ads] %s %s", what, tag); }

void BFAdsSetTargetsChildren(void *svc, int targetsChildren) { ads_print("targets children:", targetsChildren ? "yes" : "no"); }
void BFAdsSetBackgroundInterstitialEnabled(void *svc, int enabled) { ads_print("background interstitial:", enabled ? "on" : "off"); }
void BFAdsShowBanner(void *svc, const char *tag) {
    if (s_disabled || banner(tag) >= 0) return;
    s_banners = realloc(s_banners, (s_nbanners + 1) * sizeof *s_banners);
    s_banners[s_nbanners++] = strdup(tag);
    ads_print("banner shown:", tag);
}
void BFAdsRefreshBanner(void *svc, const char *tag) { if (banner(tag) >= 0) ads_print("banner refreshed:", tag); }
void BFAdsHideBanner(void *svc, const char *tag) {
    int i = banner(tag);
    if (i < 0) return;
    ads_print("banner hidden:", tag);
    free(s_banners[i]); s_banners[i] = s_banners[--s_nbanners];
}
void BFAdsHideAllBanners(void *svc) { while (s_nbanners) BFAdsHideBanner(svc, s_banners[s_nbanners - 1]); }
void BFAdsDisableAds(void *svc) { BFAdsHideAllBanners(svc); s_disabled = 1; ads_print("disabled", ""); }
void BFAdsShowInterstitial(void *svc, void *h, AdsCb cb, const char *tag, float timeout, int n, const char **keys, const char **values) {
    PlatformErrorInternal e = { s_disabled ? ADS_TAG_NOT_ACTIVE : ADS_NOT_FOUND, s_disabled ? "ads disabled" : "no ad" };
    if (!s_disabled && s_ready) { s_ready = 0; ads_print("interstitial shown:", tag); cb(h, NULL); return; }
    ads_print(e.message, tag);
    cb(h, &e);
}

/* Stand-in only: whether a banner with this tag shows; whether the next interstitial is ready. */
int stub_ads_banner_shown(const char *tag) { return banner(tag) >= 0; }
void stub_ads_set_interstitial_ready(int ready) { s_ready = ready; }
/* Stand-in only: ads enabled again, no banner shown and no interstitial ready, as on a new install. */
void stub_ads_reset(void) { while (s_nbanners) free(s_banners[--s_nbanners]); s_disabled = s_ready = 0; }
