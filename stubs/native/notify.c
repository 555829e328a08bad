/* Stand-in for the native `game` library: local notifications (kept in memory and received once
   their time has come), the badge count; this device has no push (remote) notifications. */
#include "game.h"
#include <stdlib.h>
#include <string.h>
#include <time.h>

enum { NOTE_REMOTE_UNAVAILABLE = 3 };   /* NotificationResponseCode.RemoteNotificationsUnavailable */
typedef void (*WaitCb)(void *h, PlatformErrorInternal *e, int32_t count);
typedef struct { char *json; unsigned at; int id, received; } Note;   /* type is always Local (1) */
static Note *s_note; static int s_nnote, s_next_id, s_local, s_badge;

static void deliver(void) {
    for (int i = 0; i < s_nnote; i++) if (s_note[i].at <= (unsigned)time(NULL)) s_note[i].received = 1;
}
static void drop(int i) { free(s_note[i].json); s_note[i] = s_note[--s_nnote]; }
static int count(int received, int type) {
    int n = 0; deliver();
    for (int i = 0; i < s_nnote; i++) n += s_note[i].received == received && (type == 0 || type == 1);
    return n;
}
static void list(void *h, BytesCb cb, int received, int type) {
    Buf b = {0}; bput(&b, "["); deliver();
    for (int i = 0; i < s_nnote; i++)
        if (s_note[i].received == received && (type == 0 || type == 1)) bput(&b, "%s,", s_note[i].json);
    bend(&b); bput(&b, "]"); bcb(&b, h, cb);
}

void BFNotificationRegisterForNotifications(void *svc, void *h, RespCb cb, int type) {
    PlatformErrorInternal e;
    s_local = 1;
    cb(h, type == 0 ? NULL : err_at(&e, NOTE_REMOTE_UNAVAILABLE, "remote notifications unavailable"));
}
int BFNotificationUserAllowsLocalNotifications(void *svc) { return s_local; }
int BFNotificationUserAllowsRemoteNotifications(void *svc) { return 0; }
int BFNotificationAreRemoteNotificationsAvailable(void *svc) { return 0; }
int BFNotificationsIsRegisteredForRemoteNotifications(void *svc) { return 0; }
void BFNotificationGetLaunchNotification(void *svc, void *h, BytesCb cb) { cb(h, 0, NULL); }
int BFNotificationNumberOfReceivedNotifications(void *svc, int type) { return count(1, type); }
int BFNotificationGetReceivedNotifications(void *svc, void *h, BytesCb cb, int type) { list(h, cb, 1, type); return count(1, type); }
void BFNotificationConsumeReceivedNotification(void *svc, const char *id) {
    for (int i = 0; i < s_nnote; i++) if (s_note[i].received && id && s_note[i].id == atoi(id)) { drop(i); return; }
}
void BFNotificationConsumeAllReceivedNotifications(void *svc, int type) {
    deliver();
    for (int i = s_nnote - 1; i >= 0; i--) if (s_note[i].received && (type == 0 || type == 1)) drop(i);
}
PlatformErrorInternal *BFNotificationScheduleLocalNotificationAt(void *svc, uint32_t epoch, const char16_t *action, int actionLen,
        const char16_t *msg, int msgLen, int badge, const char **keys, const char **values, int n, const char *category) {
    char *a = u16(action, actionLen), *m = u16(msg, msgLen); Buf b = {0};
    bput(&b, "{\"1\":1,\"2\":\"%d\",\"3\":", ++s_next_id); bstr(&b, a);
    bput(&b, ",\"4\":"); bstr(&b, m); bput(&b, ",\"5\":%d,\"6\":", badge); bstr(&b, category); bput(&b, ",\"7\":{");
    for (int i = 0; i < n; i++) { bstr(&b, keys[i]); bput(&b, ":"); bstr(&b, values[i]); bput(&b, ","); }
    bend(&b); bput(&b, "}}");
    s_note = realloc(s_note, (s_nnote + 1) * sizeof *s_note);
    s_note[s_nnote++] = (Note){ b.s, epoch, s_next_id, 0 };
    show("[notification] scheduled at %u: %s", epoch, m);
    free(a); free(m);
    return NULL;
}
void BFNotificationGetScheduledLocalNotifications(void *svc, void *h, BytesCb cb) { list(h, cb, 0, 1); }
void BFNotificationCancelScheduledLocalNotification(void *svc, const char *id) {
    for (int i = 0; i < s_nnote; i++) if (!s_note[i].received && id && s_note[i].id == atoi(id)) { drop(i); return; }
}
void BFNotificationCancelScheduledLocalNotifications(void *svc) {
    for (int i = s_nnote - 1; i >= 0; i--) if (!s_note[i].received) drop(i);
}
void BFNotificationWaitForNextLocalNotification(void *svc, void *h, WaitCb cb) { cb(h, NULL, count(1, 1)); }
void BFNotificationGetPushToken(void *svc, void *h, BytesCb cb) { cb(h, 0, NULL); }
void BFNotificationGetPushType(void *svc, void *h, BytesCb cb) { cb(h, 0, NULL); }
void BFNotificationWaitForNextRemoteNotification(void *svc, void *h, WaitCb cb) {
    PlatformErrorInternal e;
    cb(h, err_at(&e, NOTE_REMOTE_UNAVAILABLE, "remote notifications unavailable"), 0);
}
void BFNotificationSetBadgeCount(void *svc, int count) { s_badge = count; }
int BFNotificationGetBadgeCount(void *svc) { return s_badge; }
