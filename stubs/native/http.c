/* Stand-in for the native `game` library: HTTP requests made for real over a socket (plain
   http:// only), answered before BFHttpDo returns. */
#define _GNU_SOURCE
#include "game.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>
#include <errno.h>
#include <unistd.h>
#include <netdb.h>
#include <sys/socket.h>
#include <sys/time.h>

enum { HTTP_TIMED_OUT = 2, HTTP_CANNOT_CONNECT = 3, HTTP_PLATFORM_ERROR = 6 };   /* HttpResponseCode */
typedef void (*HttpCb)(void *h, PlatformErrorInternal *e, int32_t status, int32_t dataLen, const uint8_t *data,
                       int32_t headersLen, const char *headers, const char *tempFile);

static void urlenc(Buf *b, const char *s) {
    for (; s && *s; s++) {
        unsigned char c = *s;
        if (isalnum(c) || strchr("-_.~", c)) bput(b, "%c", c); else bput(b, "%%%02X", c);
    }
}
static int sendall(int fd, const void *p, size_t n) {
    for (ssize_t k; n; n -= k, p = (const char *)p + k)
        if ((k = send(fd, p, n, MSG_NOSIGNAL)) <= 0) return 0;
    return 1;
}
/* Connects to host:port, sends the request and reads the whole reply; NULL with *err set on failure. */
static char *fetch(const char *host, const char *port, Buf *rq, const uint8_t *body, int bodyLen, int waitMs, size_t *len, int *err) {
    struct addrinfo hints = { .ai_socktype = SOCK_STREAM }, *ai, *a;
    struct timeval tv = { waitMs / 1000, waitMs % 1000 * 1000 };
    int fd = -1;
    if (getaddrinfo(host, port, &hints, &ai) == 0) {
        for (a = ai; a && fd < 0; a = a->ai_next) {
            if ((fd = socket(a->ai_family, a->ai_socktype, a->ai_protocol)) < 0) continue;
            if (waitMs > 0) { setsockopt(fd, SOL_SOCKET, SO_RCVTIMEO, &tv, sizeof tv); setsockopt(fd, SOL_SOCKET, SO_SNDTIMEO, &tv, sizeof tv); }
            if (connect(fd, a->ai_addr, a->ai_addrlen)) { *err = errno == EINPROGRESS ? HTTP_TIMED_OUT : HTTP_CANNOT_CONNECT; close(fd); fd = -1; }
        }
        freeaddrinfo(ai);
    } else *err = HTTP_CANNOT_CONNECT;
    if (fd < 0) return NULL;
    char *r = NULL; size_t n = 0, cap = 0; ssize_t k = 0;
    int sent = sendall(fd, rq->s, rq->n) && sendall(fd, body, bodyLen);
    for (;;) {
        if (n + 4097 > cap) r = realloc(r, cap = cap * 2 + 8192);
        if ((k = recv(fd, r + n, cap - n - 1, 0)) <= 0) break;
        n += k;
    }
    close(fd);
    r[n] = 0; *len = n;
    if (!sent || k < 0) { *err = errno == EAGAIN || errno == EWOULDBLOCK ? HTTP_TIMED_OUT : HTTP_CANNOT_CONNECT; free(r); return NULL; }
    return r;
}

void BFHttpDo(void *svc, void *h, HttpCb cb, const char *url, const char *method, const char *contentType, int toTempFile,
              int nh, const char **hk, const char **hv, int nq, const char **qk, const char **qv,
              int bodyLen, const uint8_t *body, int synchronous, int synchronousWait) {
    PlatformErrorInternal e; char host[256], port[16] = "80"; int err = HTTP_PLATFORM_ERROR, status = 0;
    if (!url || strncmp(url, "http://", 7)) { cb(h, err_at(&e, err, "only http:// is supported"), 0, 0, NULL, 0, NULL, NULL); return; }
    const char *p = url + 7; size_t l = strcspn(p, ":/?#");
    snprintf(host, sizeof host, "%.*s", (int)l, p); p += l;
    if (*p == ':') { l = strcspn(++p, "/?#"); snprintf(port, sizeof port, "%.*s", (int)l, p); p += l; }
    Buf rq = {0};
    bput(&rq, "%s %s%.*s", method, *p == '/' ? "" : "/", (int)strcspn(p, "#"), p);
    for (int i = 0; i < nq; i++) { bput(&rq, i || strchr(p, '?') ? "&" : "?"); urlenc(&rq, qk[i]); bput(&rq, "="); urlenc(&rq, qv[i]); }
    bput(&rq, " HTTP/1.0\r\nHost: %s%s%s\r\nConnection: close\r\n", host, strcmp(port, "80") ? ":" : "", strcmp(port, "80") ? port : "");
    for (int i = 0; i < nh; i++) bput(&rq, "%s: %s\r\n", hk[i], hv[i]);
    if (contentType && *contentType) bput(&rq, "Content-Type: %s\r\n", contentType);
    if (bodyLen || !strcmp(method, "POST")) bput(&rq, "Content-Length: %d\r\n", bodyLen);
    bput(&rq, "\r\n");
    size_t n = 0;
    char *r = fetch(host, port, &rq, body, bodyLen, synchronousWait, &n, &err), *end = r ? strstr(r, "\r\n\r\n") : NULL;
    free(rq.s);
    if (!end || sscanf(r, "HTTP/%*s %d", &status) != 1) {
        cb(h, err_at(&e, err, r ? "malformed response" : "request failed"), 0, 0, NULL, 0, NULL, NULL);
        free(r); return;
    }
    /* Headers as {"Name":["value",...]}, a repeated name keeping all its values. */
    char *data = end + 4, **name = NULL, **val = NULL, *line, *save; int nn = 0;
    *end = 0;
    strtok_r(r, "\r\n", &save);
    while ((line = strtok_r(NULL, "\r\n", &save))) {
        char *c = strchr(line, ':');
        if (!c) continue;
        *c++ = 0;
        name = realloc(name, (nn + 1) * sizeof *name); val = realloc(val, (nn + 1) * sizeof *val);
        name[nn] = line; val[nn++] = c + strspn(c, " \t");
    }
    Buf hj = {0}; bput(&hj, "{");
    for (int i = 0; i < nn; i++) {
        int seen = 0;
        for (int j = 0; j < i; j++) seen |= !strcasecmp(name[j], name[i]);
        if (seen) continue;
        bstr(&hj, name[i]); bput(&hj, ":[");
        for (int j = i; j < nn; j++) if (!strcasecmp(name[j], name[i])) { bstr(&hj, val[j]); bput(&hj, ","); }
        bend(&hj); bput(&hj, "],");
    }
    bend(&hj); bput(&hj, "}");
    size_t dn = r + n - data;
    char path[] = "/tmp/game-http-XXXXXX"; int fd = toTempFile ? mkstemp(path) : -1;
    if (fd >= 0) { if (write(fd, data, dn) < 0) {} close(fd); dn = 0; }
    cb(h, NULL, status, (int32_t)dn, (const uint8_t *)data, (int32_t)hj.n, hj.s, fd >= 0 ? path : NULL);
    free(hj.s); free(name); free(val); free(r);
}
