/* Stand-in for the native `game` library: Game Center, which has no signed-in player on this machine.
   Every request answers NotAuthenticated; achievement progress reported is kept locally until reset. */
#include "game.h"
#include <stdlib.h>
#include <string.h>

enum { GC_NOT_AUTHENTICATED = 1 };   /* GameCenterResponseCode */
typedef struct { char *key; double percent; } Progress;
static Progress *s_progress; static int s_nprogress;

PlatformErrorInternal *BFGameCenterRequest(void *svc, const char *request) {
    show("[game center] %s: not signed in", request);
    return err_new(GC_NOT_AUTHENTICATED, "no Game Center player on this machine");
}
int BFGameCenterIsLoggedIn(void *svc) { return 0; }
void BFGameCenterSetCompletion(void *svc, double percent, const char *key) {
    int i = 0;
    while (i < s_nprogress && strcmp(s_progress[i].key, key)) i++;
    if (i == s_nprogress) { s_progress = realloc(s_progress, (s_nprogress + 1) * sizeof *s_progress); s_progress[s_nprogress++].key = strdup(key); }
    s_progress[i].percent = percent;
}
double BFGameCenterGetCompletion(void *svc, const char *key) {
    for (int i = 0; i < s_nprogress; i++) if (!strcmp(s_progress[i].key, key)) return s_progress[i].percent;
    return 0;
}
void BFGameCenterResetAllAchievementProgress(void *svc) {
    while (s_nprogress) free(s_progress[--s_nprogress].key);
    show("[game center] all achievement progress reset");
}
