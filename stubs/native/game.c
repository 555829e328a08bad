/* Stand-in for the native `game` library: shared helpers, core life cycle, error reports,
   crash reports and the old version's data (BF_PT2_*). */
#define _GNU_SOURCE
#include "game.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdarg.h>
#include <unistd.h>
#include <pwd.h>

/* ---- helpers ---- */
PlatformErrorInternal *err_at(PlatformErrorInternal *e, int code, const char *msg) {
    e->code = code; e->message = (char *)msg; return e;
}
PlatformErrorInternal *err_new(int code, const char *msg) {
    PlatformErrorInternal *e = malloc(sizeof *e);
    e->code = code; e->message = sdup(msg); return e;
}
char *sdup(const char *s) { return strdup(s ? s : ""); }

void bput(Buf *b, const char *fmt, ...) {
    va_list ap; va_start(ap, fmt);
    int n = vsnprintf(NULL, 0, fmt, ap); va_end(ap);
    if (b->n + n + 1 > b->cap) { b->cap = (b->n + n + 1) * 2; b->s = realloc(b->s, b->cap); }
    va_start(ap, fmt); vsnprintf(b->s + b->n, n + 1, fmt, ap); va_end(ap);
    b->n += n;
}
void bstr(Buf *b, const char *s) {
    bput(b, "\"");
    for (; s && *s; s++) {
        unsigned char c = *s;
        if (c == '"' || c == '\\') bput(b, "\\%c", c);
        else if (c < 0x20) bput(b, "\\u%04x", c);
        else bput(b, "%c", c);
    }
    bput(b, "\"");
}
void bkv(Buf *b, int n, const char **k, const char **v) {
    for (int i = 0; i < n; i++) bput(b, " %s=%s", k[i], v ? v[i] : "");
}
void bend(Buf *b) { if (b->n && b->s[b->n - 1] == ',') b->s[--b->n] = 0; }
void bcb(Buf *b, void *h, BytesCb cb) { cb(h, (int32_t)b->n, b->s); free(b->s); }

static void putcp(Buf *b, unsigned cp) {
    if (cp < 0x80) bput(b, "%c", cp);
    else if (cp < 0x800) bput(b, "%c%c", 0xC0 | cp >> 6, 0x80 | (cp & 63));
    else if (cp < 0x10000) bput(b, "%c%c%c", 0xE0 | cp >> 12, 0x80 | (cp >> 6 & 63), 0x80 | (cp & 63));
    else bput(b, "%c%c%c%c", 0xF0 | cp >> 18, 0x80 | (cp >> 12 & 63), 0x80 | (cp >> 6 & 63), 0x80 | (cp & 63));
}
char *u16(const char16_t *s, int n) {
    Buf b = {0}; bput(&b, "");
    for (int i = 0; s && i < n; i++) {
        unsigned c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n) c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        putcp(&b, c);
    }
    return b.s;
}

static char **s_ev; static int s_nev;
void ev_add(const char *fmt, ...) {
    va_list ap; va_start(ap, fmt);
    char *line; if (vasprintf(&line, fmt, ap) < 0) line = sdup(fmt);
    va_end(ap);
    s_ev = realloc(s_ev, (s_nev + 1) * sizeof *s_ev); s_ev[s_nev++] = line;
    printf("%s\n", line); fflush(stdout);
}
void show(const char *fmt, ...) {
    va_list ap; va_start(ap, fmt); vprintf(fmt, ap); va_end(ap);
    printf("\n"); fflush(stdout);
}

static int s_answer = -1;
int ui_answer(int buttons) {
    const char *env = getenv("GAME_STUB_UI_ANSWER");
    int a = s_answer >= 0 ? s_answer : env && *env ? atoi(env) : -1;
    return a >= 0 && a < buttons ? a : buttons - 1;
}

const char *device_id(void) {
    static char id[128];
    if (!id[0]) {
        FILE *f = fopen("/etc/machine-id", "r");
        if (!f || !fgets(id, sizeof id, f)) gethostname(id, sizeof id - 1);
        if (f) fclose(f);
        id[strcspn(id, "\r\n")] = 0;
    }
    return id;
}
const char *user_name(void) {
    const char *u = getenv("USER");
    struct passwd *pw = u && *u ? NULL : getpwuid(getuid());
    return u && *u ? u : pw ? pw->pw_name : "player";
}

static const char *jval(const char *p, Buf *o) {
    o->n = 0; bput(o, "");
    if (*p == '"') {
        for (p++; *p && *p != '"'; p++) {
            if (*p != '\\' || !p[1]) { bput(o, "%c", *p); continue; }
            char c = *++p;
            if (c == 'u') { unsigned cp = 0; sscanf(p + 1, "%4x", &cp); putcp(o, cp); p += 4; continue; }
            bput(o, "%c", c == 'n' ? '\n' : c == 't' ? '\t' : c == 'r' ? '\r' : c == 'b' ? '\b' : c == 'f' ? '\f' : c);
        }
        return *p ? p + 1 : p;
    }
    const char *s = p; int d = 0;
    for (; *p; p++) {
        if (*p == '"') { for (p++; *p && *p != '"'; p++) if (*p == '\\' && p[1]) p++; if (!*p) break; }
        else if (*p == '{' || *p == '[') d++;
        else if ((*p == '}' || *p == ']') && d-- == 0) break;
        else if (*p == ',' && !d) break;
    }
    while (p > s && (p[-1] == ' ' || p[-1] == '\n' || p[-1] == '\r' || p[-1] == '\t')) p--;
    bput(o, "%.*s", (int)(p - s), s);
    return p;
}
void json_each(const char *p, void (*fn)(void *, int, const char *, const char *), void *ctx) {
    Buf k = {0}, v = {0}; int obj = -1;
    while (p && (p = strchr(p, '{'))) {
        obj++; p++;
        for (;;) {
            p += strspn(p, " \t\r\n,");
            if (*p != '"') break;
            p = jval(p, &k);
            p += strspn(p, " \t\r\n:");
            p = jval(p, &v);
            fn(ctx, obj, k.s, v.s);
        }
    }
    free(k.s); free(v.s);
}

/* ---- stand-in-only: events ---- */
int stub_events_count(void) { return s_nev; }
const char *stub_events_get(int i) { return i >= 0 && i < s_nev ? sdup(s_ev[i]) : NULL; }
const char *stub_events_last(void) { return stub_events_get(s_nev - 1); }
void stub_events_clear(void) { while (s_nev) free(s_ev[--s_nev]); }
void stub_ui_set_answer(int button) { s_answer = button; }

/* ---- core ---- */
typedef void (*DeepLinkCb)(const char *json);
typedef void (*PauseCb)(int pause);
static DeepLinkCb s_deep; static PauseCb s_pause;
void BFCoreRegisterForDeepLinkReceivedCallback(DeepLinkCb cb) { s_deep = cb; }
void BFCoreRegisterForApplicationPauseCallback(PauseCb cb) { s_pause = cb; }
void stub_core_send_deep_link(const char *json) { if (s_deep) s_deep(json); }
void stub_core_send_pause(int pause) { if (s_pause) s_pause(pause); }

/* ---- error reporting and crash reports ---- */
char *BFErrorReportingGetApplicationId(void *svc) { return sdup(APP_ID); }
void BFErrorReportingGetAuthenticatedSocialServicesShortIds(void *svc, void *h, NamesCb cb) {
    const char *ids[] = { "gg" };
    cb(h, gg_logged_in() ? 1 : 0, ids);
}
char *BFErrorReportingGetUuid(void) {
    unsigned char r[16] = {0}; FILE *f = fopen("/dev/urandom", "rb");
    if (f) { if (fread(r, 1, 16, f)) {} fclose(f); }
    r[6] = (r[6] & 15) | 0x40; r[8] = (r[8] & 63) | 0x80;
    Buf b = {0};
    for (int i = 0; i < 16; i++) bput(&b, i == 4 || i == 6 || i == 8 || i == 10 ? "-%02x" : "%02x", r[i]);
    return b.s;
}
void BFErrorReportingReportError(void *svc, const char *unixSeconds, const char *uuid, const char *report) {
    ev_add("[crash] report time=%s uuid=%s %s", unixSeconds, uuid, report);
}
/* zlib stream with stored (uncompressed) deflate blocks, then base64. */
char *BFErrorReportingCompressAndBase64EncodeData(const char *data, int dataLength) {
    size_t n = strlen(data), m = 0, a = 1, bsum = 0;
    unsigned char *z = malloc(n + 5 * (n / 65535 + 1) + 6);
    z[m++] = 0x78; z[m++] = 0x01;
    for (size_t i = 0;;) {
        size_t len = n - i > 65535 ? 65535 : n - i;
        z[m++] = i + len == n; z[m++] = len & 255; z[m++] = len >> 8; z[m++] = ~len & 255; z[m++] = (~len >> 8) & 255;
        memcpy(z + m, data + i, len); m += len; i += len;
        if (i == n) break;
    }
    for (size_t i = 0; i < n; i++) { a = (a + (unsigned char)data[i]) % 65521; bsum = (bsum + a) % 65521; }
    unsigned long ad = bsum << 16 | a;
    for (int s = 24; s >= 0; s -= 8) z[m++] = ad >> s & 255;
    static const char t[] = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";
    char *o = malloc(4 * (m / 3 + 1) + 1), *q = o;
    for (size_t i = 0; i < m; i += 3) {
        unsigned v = z[i] << 16 | (i + 1 < m ? z[i + 1] << 8 : 0) | (i + 2 < m ? z[i + 2] : 0);
        *q++ = t[v >> 18]; *q++ = t[v >> 12 & 63];
        *q++ = i + 1 < m ? t[v >> 6 & 63] : '='; *q++ = i + 2 < m ? t[v & 63] : '=';
    }
    *q = 0; free(z);
    return o;
}
void BFHockeyAppForcePlatformCrash(void *svc) { ev_add("[crash] force_platform_crash"); }
void BFHockeyAppForceNativeCrash(void *svc) { ev_add("[crash] force_native_crash"); }

/* ---- the old version's data ---- */
typedef struct { char *name; int score, hi, owned; } Pt2;
static Pt2 *s_pt2; static int s_npt2, s_pp;
static Pt2 *pt2(const char *name, int add) {
    for (int i = 0; i < s_npt2; i++) if (!strcmp(s_pt2[i].name, name)) return &s_pt2[i];
    if (!add) return NULL;
    s_pt2 = realloc(s_pt2, (s_npt2 + 1) * sizeof *s_pt2);
    s_pt2[s_npt2] = (Pt2){ sdup(name), 0, 0, 0 };
    return &s_pt2[s_npt2++];
}
int BF_PT2_GetLevelScore(const char *level) { Pt2 *p = pt2(level, 0); return p ? p->score : 0; }
int BF_PT2_GetLevelHighScore(const char *level) { Pt2 *p = pt2(level, 0); return p ? p->hi : 0; }
int BF_PT2_GetPaperPoints(void) { return s_pp; }
int BF_PT2_GetThrowableOwned(const char *throwable) { Pt2 *p = pt2(throwable, 0); return p ? p->owned : 0; }
void stub_pt2_set_level(const char *name, int score, int hi) { Pt2 *p = pt2(name, 1); p->score = score; p->hi = hi; }
void stub_pt2_set_paper_points(int points) { s_pp = points; }
void stub_pt2_set_owned(const char *name) { pt2(name, 1)->owned = 1; }
void stub_pt2_clear(void) { while (s_npt2) free(s_pt2[--s_npt2].name); s_pp = 0; }
