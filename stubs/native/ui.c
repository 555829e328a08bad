/* Stand-in for the native `game` library: the device's dialogs, rating prompt, mail, text input,
   date picker, web view and video. Each prints what it would show (dialogs and web views are also
   kept, for stub_events_*) and answers with the button chosen by stub_ui_set_answer or
   GAME_STUB_UI_ANSWER (by default the last button). */
#include "game.h"
#include <stdlib.h>
#include <string.h>

enum { UI_CANCELED = 1 };   /* UIResponseCode.Canceled */
typedef void (*IntCb)(void *h, PlatformErrorInternal *e, int32_t value);
typedef void (*TextCb)(void *h, PlatformErrorInternal *e, int32_t len, const char *bytes);
typedef void (*DateCb)(void *h, PlatformErrorInternal *e, double date);

/* Prints the dialog and its n buttons; returns the chosen button's index. */
static int dialog(const char *kind, const char16_t *t, int tn, const char16_t *m, int mn, int n, const char16_t *const *b, const int *bn) {
    char *ts = u16(t, tn), *ms = u16(m, mn); Buf l = {0};
    bput(&l, "[ui] %s \"%s\": %s", kind, ts, ms);
    for (int i = 0; i < n; i++) { char *s = u16(b[i], bn[i]); bput(&l, " [%s]", s); free(s); }
    int a = ui_answer(n);
    bput(&l, " -> %d", a);
    ev_add("%s", l.s);
    free(ts); free(ms); free(l.s);
    return a;
}

void BFPlatformUIShowRatingsDialog(void *svc, void *h, IntCb cb, const char16_t *title, int titleLen, const char16_t *msg, int msgLen,
                                   const char16_t *yes, int yesLen, const char16_t *no, int noLen) {
    const char16_t *b[] = { yes, no }; int bn[] = { yesLen, noLen };
    cb(h, NULL, dialog("rating", title, titleLen, msg, msgLen, 2, b, bn));
}
int BFPlatformUIGetComposeMailAvailabilitySate(void *svc) { return 0; }
void BFPlatformUIShowComposeMailDialog(void *svc, void *h, IntCb cb, const char **to, int toN, const char **cc, int ccN,
                                       const char **bcc, int bccN, const char16_t *subject, int subjectLen,
                                       const char16_t *body, int bodyLen, const char *mime, const char *file,
                                       const uint8_t *data, int dataLen, int html) {
    static const char16_t cancel[] = u"Cancel", save[] = u"Save", send[] = u"Send";
    const char16_t *b[] = { cancel, save, send }; int bn[] = { 6, 4, 4 };
    Buf l = {0}; bput(&l, "mail to");
    for (int i = 0; i < toN; i++) bput(&l, " %s", to[i]);
    for (int i = 0; i < ccN; i++) bput(&l, " cc:%s", cc[i]);
    for (int i = 0; i < bccN; i++) bput(&l, " bcc:%s", bcc[i]);
    if (dataLen) bput(&l, " attachment:%s (%s, %d bytes)", file ? file : "", mime ? mime : "", dataLen);
    cb(h, NULL, dialog(l.s, subject, subjectLen, body, bodyLen, 3, b, bn));   /* MailComposeResult: 0 cancelled, 1 saved, 2 sent */
    free(l.s);
}
void BFPlatformUIShowAlert(void *svc, void *h, IntCb cb, const char16_t *title, int titleLen, const char16_t *msg, int msgLen,
                           const char16_t *yes, int yesLen, const char16_t *no, int noLen, const char16_t *neutral, int neutralLen, int cancelable) {
    const char16_t *b[] = { yes, no, neutral }; int bn[] = { yesLen, noLen, neutralLen }, n = 0;
    while (n < 3 && b[n]) n++;
    cb(h, NULL, dialog("alert", title, titleLen, msg, msgLen, n, b, bn));   /* AlertResponse: 0 yes, 1 no, 2 neutral */
}
void BFPlatformUIShowDatePicker(void *svc, void *h, DateCb cb, double minDate, double maxDate, double selected, const char16_t *button, int buttonLen) {
    char *s = u16(button, buttonLen);
    show("[ui] date picker %.0f..%.0f [%s] -> %.0f", minDate, maxDate, s, selected);
    free(s); cb(h, NULL, selected);
}
void BFPlatformUIShowDialogMultiButton(void *svc, void *h, IntCb cb, const char16_t *title, int titleLen, const char16_t *msg, int msgLen,
                                       const char16_t **labels, int n, const int *lens) {
    cb(h, NULL, dialog("dialog", title, titleLen, msg, msgLen, n, labels, lens));
}
void BFPromptForTextInput(void *svc, void *h, TextCb cb, const char16_t *start, int startLen, const char16_t *placeholder, int placeholderLen,
                          const char16_t *confirm, int confirmLen, const char16_t *cancel, int cancelLen) {
    const char16_t *b[] = { confirm, cancel }; int bn[] = { confirmLen, cancelLen };
    PlatformErrorInternal e;
    if (dialog("text input", placeholder, placeholderLen, start, startLen, 2, b, bn)) { cb(h, err_at(&e, UI_CANCELED, "canceled"), 0, NULL); return; }
    char *s = u16(start, startLen);
    cb(h, NULL, (int32_t)strlen(s), s); free(s);
}
void BFPromptForApplicationUpdate(void *svc, void *h, RespCb cb, const char16_t *title, int titleLen, const char16_t *msg, int msgLen,
                                  const char16_t *yes, int yesLen, const char16_t *no, int noLen, const char16_t *later, int laterLen) {
    const char16_t *b[] = { yes, no, later }; int bn[] = { yesLen, noLen, laterLen };
    PlatformErrorInternal e;
    cb(h, dialog("update", title, titleLen, msg, msgLen, 3, b, bn) ? err_at(&e, UI_CANCELED, "canceled") : NULL);
}
void BFPlatformUIShowWebView(void *svc, void *h, RespCb cb, const char *url, int orientation) {
    ev_add("[ui] web view %s", url); cb(h, NULL);
}
void BFPlatformUIShowWebViewWithJavascript(void *svc, void *h, RespCb cb, const char *url, const char *js, int orientation) {
    show("[ui] web view %s running %s", url, js ? js : ""); cb(h, NULL);
}
void BFPlatformUIPlayLocalVideo(void *svc, void *h, RespCb cb, const char *path, int orientation) {
    show("[ui] video %s", path); cb(h, NULL);
}
char *BFGetAppRatingURL(void *svc) { return sdup("market://details?id=" APP_ID); }
void BFLaunchExternalUrl(void *svc, const char *url) { show("[ui] opens %s", url); }
