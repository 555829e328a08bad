/* Stand-in for the native `game` library: the service lookup behind the platform library's start,
   a distinct pointer for each service id it knows. */
#include "game.h"
#include <string.h>

static const char *s_ids[] = {
    "platform_ui", "google_game", "google_video_ads", "iap", "localytics", "swrve", "notification", "http",
    "twitter", "kochava", "hockeyapp", "error_reporting", "friend_photo_cache", "friend_scores_cache",
    "social_person_cache", "information", "ads", "analytics", "game_center", "facebook"
};

void *BFCoreGetService(const char *serviceId) {
    for (size_t i = 0; serviceId && i < sizeof s_ids / sizeof *s_ids; i++)
        if (!strcmp(s_ids[i], serviceId)) return (void *)&s_ids[i];
    return NULL;
}
